/*
 * Records an event whose identity could not be resolved, stored as a row with a database-generated
 * key. Related objects such as Device and Person sit beside their id columns. PersonID and
 * UserGroupID are nullable, so an event can be stored with no person or group. The two child lists
 * hold the captured id data and the close matches for the event.
 */
using log4net;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace NCheck.Core.Model
{
    public class UnIdentifiedEventLog
    {
        public UnIdentifiedEventLog()
        {
        }

        /// <summary>
        /// Identity means the database assigns this value when the row is inserted, so a new
        /// instance keeps the default zero until it is saved.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long UnIdentifiedEventLogID { get; set; }

        public long CustomerID { get; set; }

        public BiometricType Modality { get; set; }

        public Device Device { get; set; }

        public long DeviceID { get; set; }

        public Person Person { get; set; }

        public long? PersonID { get; set; }

        public UserGroup UserGroup;

        public long? UserGroupID { get; set; }

        public DateTime ServerTime { get; set; }

        public int TimeZone { get; set; }

        public DateTime timeLocal { get; set; }

        public string latitude { get; set; }

        public string longitude { get; set; }

        public string address { get; set; }

        public ErrorEventType ErrorEventType { get; set; }

        public bool IsDeleted { get; set; }

        public SyncStatus SyncStatus { get; set; }

        public List<UnIdentifiedIdData> UnIdentifiedIdData { get; set; }

        public List<CloseMatch> CloseMatchData { get; set; }

    }

}

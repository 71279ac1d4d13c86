/*
 * Holds a set of last-update timestamps, one per kind of offline data, plus one for the
 * device-to-server direction and one person id. A new instance starts every timestamp at
 * DateTime.MinValue and the id at -1, so any real time compares as later than the starting value.
 * Each property reads and writes its backing field directly, with no checks and no coupling
 * between fields. Callers alone decide when and in what order each timestamp advances; the class
 * only carries that state so it can be stored and restored.
 */
using System;

namespace NCheck.Core.Model
{
	/// <summary>
	/// Because the class is marked [Serializable], field-based serializers store the private fields
	/// by name, so renaming or removing a field can break reading data saved earlier.
	/// </summary>
	[Serializable]
	public class OfflineSyncStatus
    {
        /// <summary>
        /// Each DateTime field here is independent; setting one never touches another.
        /// </summary>
        private DateTime _lastUpdatedTimeOfflineDatabasePerson;
        /// <summary>
        /// Unlike the timestamps, this is a long id, and its starting value is -1 rather than the
        /// default 0.
        /// </summary>
        private long _lastUpdatedPersonId;
        private DateTime _lastUpdatedTimeOfflineDatabaseShift;
        private DateTime _lastUpdatedTimeOfflineDatabaseRoster;
        private DateTime _lastUpdatedTimeOfflineDatabaseRosterItem;
        private DateTime _lastUpdatedTimeOfflineDatabaseUserGroup;
        private DateTime _lastUpdatedTimeOfflineDatabaseUserGroupMembership;
        private DateTime _lastUpdatedTimeOfflineDatabasePass;
       /// <summary>
        /// in device
        /// </summary>
        private DateTime _lastUpdatedTimeOfflineDatabaseDevice;
        private DateTime _lastUpdatedTimeOfflineDatabaseLocationRestrictions;
        private DateTime _lastUpdatedTimeOfflineDatabaseSettings;
        private DateTime _lastUpdatedTimeServerAssignedLicense;
        
        /// <summary>
        /// Event logs get their own stamp, separate from the one for the device-to-server direction
        /// below.
        /// </summary>
        private DateTime _lastUpdatedTimeOfflineDatabaseEventLogs;

        /// <summary>
        /// to server
        /// </summary>
        private DateTime _deviceLastUpdatedTimeOfflineDatabaseToServer;
        /// <summary>
        /// Every DateTime assignment here sets the same value a DateTime field already has by
        /// default; only the person id changes, from 0 to -1.
        /// </summary>
        public OfflineSyncStatus()
        {
            _lastUpdatedTimeOfflineDatabasePerson=DateTime.MinValue;
            // Starting at -1 keeps this distinct from 0, the value a field would hold without this
            // line.
            _lastUpdatedPersonId = -1;
            _lastUpdatedTimeOfflineDatabaseShift = DateTime.MinValue;
            _lastUpdatedTimeOfflineDatabaseRoster=DateTime.MinValue;
            _lastUpdatedTimeOfflineDatabaseRosterItem = DateTime.MinValue;
            _lastUpdatedTimeOfflineDatabaseUserGroup = DateTime.MinValue;
            _lastUpdatedTimeOfflineDatabaseUserGroupMembership = DateTime.MinValue;
            _lastUpdatedTimeOfflineDatabasePass=DateTime.MinValue;
            _lastUpdatedTimeOfflineDatabaseDevice=DateTime.MinValue;
            _lastUpdatedTimeOfflineDatabaseLocationRestrictions = DateTime.MinValue;
            _lastUpdatedTimeOfflineDatabaseSettings = DateTime.MinValue;
            _lastUpdatedTimeServerAssignedLicense = DateTime.MinValue;
            _lastUpdatedTimeOfflineDatabaseEventLogs = DateTime.MinValue;
            _deviceLastUpdatedTimeOfflineDatabaseToServer = DateTime.MinValue;
        }
       

        /// <summary>
        /// This and the other properties apply no validation, so any DateTime, including one
        /// earlier than the stored value, is accepted.
        /// </summary>
        public DateTime LastUpdatedTimeOfflineDatabasePerson { 
            get=>_lastUpdatedTimeOfflineDatabasePerson;
            set=>_lastUpdatedTimeOfflineDatabasePerson=value;
        }
        /// <summary>
        /// Independent of LastUpdatedTimeOfflineDatabasePerson; updating one does not update the
        /// other.
        /// </summary>
        public long LastUpdatedPersonId
        {
            get => _lastUpdatedPersonId;
            set => _lastUpdatedPersonId = value;
        }

        public DateTime LastUpdatedTimeOfflineDatabaseShift {
            get=>_lastUpdatedTimeOfflineDatabaseShift;
            set=>_lastUpdatedTimeOfflineDatabaseShift=value;

        }
        public DateTime LastUpdatedTimeOfflineDatabaseRoster
        {
            get => _lastUpdatedTimeOfflineDatabaseRoster;
            set => _lastUpdatedTimeOfflineDatabaseRoster = value;

        }
        public DateTime LastUpdatedTimeOfflineDatabaseRosterItem
        {
            get => _lastUpdatedTimeOfflineDatabaseRosterItem;
            set => _lastUpdatedTimeOfflineDatabaseRosterItem = value;

        }
        public DateTime LastUpdatedTimeOfflineDatabaseUserGroup
        {
            get => _lastUpdatedTimeOfflineDatabaseUserGroup;
            set => _lastUpdatedTimeOfflineDatabaseUserGroup = value;

        }
        public DateTime LastUpdatedTimeOfflineDatabaseUserGroupMembership
        {
            get => _lastUpdatedTimeOfflineDatabaseUserGroupMembership;
            set => _lastUpdatedTimeOfflineDatabaseUserGroupMembership = value;

        }

        public DateTime LastUpdatedTimeOfflineDatabasePass {
            get=>_lastUpdatedTimeOfflineDatabasePass;
            set=>_lastUpdatedTimeOfflineDatabasePass=value;
        }
        public DateTime LastUpdatedTimeOfflineDatabaseDevice {
            get => _lastUpdatedTimeOfflineDatabaseDevice;
            set => _lastUpdatedTimeOfflineDatabaseDevice = value;
        }
        public DateTime LastUpdatedTimeOfflineDatabaseLocationRestrictions
        {
            get => _lastUpdatedTimeOfflineDatabaseLocationRestrictions;
            set => _lastUpdatedTimeOfflineDatabaseLocationRestrictions = value;
        }
        public DateTime LastUpdatedTimeOfflineDatabaseSettings {
            get=>_lastUpdatedTimeOfflineDatabaseSettings;
            set => _lastUpdatedTimeOfflineDatabaseSettings = value;
        }
        /// <summary>
        /// Unlike its neighbours, this stamp's name says Server rather than OfflineDatabase, but it
        /// is stored and set the same way.
        /// </summary>
        public DateTime LastUpdatedTimeServerAssignedLicense {
            get=>_lastUpdatedTimeServerAssignedLicense;
            set => _lastUpdatedTimeServerAssignedLicense = value;
        }

        public DateTime LastUpdatedTimeOfflineDatabaseEventLogs
        {
            get => _lastUpdatedTimeOfflineDatabaseEventLogs;
            set => _lastUpdatedTimeOfflineDatabaseEventLogs = value;
        }

        /// <summary>
        /// Named for the device-to-server direction, but it is otherwise handled like every other
        /// stamp: a plain read and write of its field.
        /// </summary>
        public DateTime DeviceLastUpdatedTimeOfflineDatabaseToServer
        {
            get => _deviceLastUpdatedTimeOfflineDatabaseToServer;
            set => _deviceLastUpdatedTimeOfflineDatabaseToServer = value;
        }
    }
}

/*
 * Describes an identification record tied to an event log entry, carrying raw and template bytes,
 * an optional peripheral and its compliance values, for both database storage and JSON exchange.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace NCheck.Core.Model
{
    public class EventIdData
    {
        [JsonProperty("dataId"), DatabaseGenerated(DatabaseGeneratedOption.Identity), Key]
        public long EventIdDataID { get; set; }

        [JsonProperty("idDataSubType")]
        public PeripheralType PeripheralType { get; set; }

        [JsonProperty("eventLog")]
        public virtual EventLog EventLog { get; set; }
        /// <summary>
        /// Non-nullable, so every record must belong to an event log, while the peripheral key
        /// below may stay null.
        /// </summary>
        public long EventLogID { get; set; }

        [JsonProperty("peripheral")]
        public Peripheral Peripheral { get; set; }
        public Nullable<long> PeripheralID { get; set; }

        [JsonProperty("rawData")]
        public byte[] RawData { get; set; }

        [JsonProperty("templateData")]
        public byte[] TemplateData { get; set; }

        /// <summary>
        /// Not mapped, so it travels only in JSON and reads as zero after loading from the
        /// database.
        /// </summary>
        [JsonProperty("eventIdReference"), NotMapped]
        public int EventIdReference { get; set; }

        [JsonProperty("complianceValues")]
        public List<ComplianceValue> ComplianceValues { get; set; }
    }
}

/*
 * Holds one piece of captured identification data that belongs to an unidentified event, serving
 * both as a stored row and as JSON. It points back to its parent event through
 * UnIdentifiedEventLogID and to a peripheral through PeripheralID, and it keeps raw bytes,
 * template bytes and compliance values.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using log4net;

namespace NCheck.Core.Model
{
    public class UnIdentifiedIdData
    {
        public UnIdentifiedIdData()
        {
        }

        [Key]
        [JsonProperty("dataId")]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long UnidentifiedIdDataID { get; set; }

        [JsonProperty("unIdentifiedEventlog")]
        public virtual UnIdentifiedEventLog UnIdentifiedEventLog { get; set; }

        public long UnIdentifiedEventLogID { get; set; }

        [JsonProperty("peripheral")]
        public Peripheral Peripheral { get; set; }

        [JsonProperty("idDataSubType")]
        public PeripheralType IdDataSubType { get; set; }

        public long PeripheralID { get; set; }

        [JsonProperty("rawData")]
        public byte[] RawData { get; set; }

        [JsonProperty("templateData")]
        public byte[] TemplateData { get; set; }

        /// <summary>
        /// NotMapped keeps this value out of the database, so it exists only in memory and in JSON.
        /// </summary>
        [NotMapped]
        [JsonProperty("eventIdReference")]
        public int EventIdReference { get; set; }

        [JsonProperty("complianceValues")]
        public List<ComplianceValue> ComplianceValues { get; set; }

    }

}

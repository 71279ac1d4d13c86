/*
 * Describes a customer's visit job with its location, type, slot length and occupancy, serialized
 * with lowercase wire names.
 */
using Newtonsoft.Json;

namespace NCheck.Core.Model
{
    public class VisitJob
    {
        [JsonProperty("id")]
        public long id;

        [JsonProperty("jobname")]
        public string jobName;

        [JsonProperty("jobdescription")]
        public string jobDescription;

        [JsonProperty("publicaccessible")]
        public bool publicAccessible;

        [JsonProperty("kioskaccessible")]
        public bool kioskAccessible;
        /// <summary>
        /// This attribute still applies to autoSchedule below; the blank lines do not detach it.
        /// </summary>
        [JsonProperty("autoschedule")]


        public bool autoSchedule;

        [JsonProperty("customer")]
        public Customer customer;

        [JsonProperty("slottime")]
        public int slotTime;

        [JsonProperty("slotoccupancy")]
        public int slotOccupancy;

        [JsonProperty("visitjoblocation")]
        public PhysicalLocation visitJobLocation;

        [JsonProperty("visitjobtype")]
        public VisitJobTypeEntity visitJobType;

        /// <summary>
        /// Newtonsoft calls this constructor before filling fields, so JSON without
        /// publicaccessible or autoschedule leaves both true, while kioskaccessible stays false.
        /// </summary>
        public VisitJob()
        {
            publicAccessible = true;
            autoSchedule = true;
        }
    }
}

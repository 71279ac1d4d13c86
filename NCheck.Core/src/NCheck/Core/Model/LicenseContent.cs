/*
 * Carries a license record exchanged as JSON, with issue and expiry times read and written as Unix
 * timestamps. Equality is decided by the license file bytes alone.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace NCheck.Core.Model
{
    [Serializable]
    public class LicenseContent : IEquatable<LicenseContent>
    {
        [JsonProperty("licenseId")]
        public long LicenseId { get; set; }
        [JsonProperty("file")]
        public byte[] File { get; set; }
        [JsonProperty("licenseMode")]
        public LicenseActivatioMode LicenseMode { get; set; }
        [JsonConverter(typeof(UnixDateTimeConverter))]
        [JsonProperty("issuedAt")]
        public DateTime? IssuedAt { get; set; }
        [JsonProperty("expiredAt")]
        [JsonConverter(typeof(UnixDateTimeConverter))]
        public DateTime? ExpiredAt { get; set; }
        [JsonProperty("additionalComponents")]
        public Collection<string> AdditionalComponents;
        [JsonProperty("currentStatus")]
        public LicenseStatus CurrentStatus;
        [JsonProperty("clientActivatedLicense")]
        public byte[] ClientActivatedLicense;
        [JsonProperty("components")] public List<string> Components;

        /// <summary>
        /// Equal only when both sides have a File and the bytes match one by one; a null other or a
        /// null File on either side gives false, so an instance with no File is not equal even to
        /// itself.
        /// </summary>
        public bool Equals(LicenseContent other)
        {
            if (this.File is null || other?.File is null)
                return false;
            return this.File.SequenceEqual(other.File);
        }
    }
}

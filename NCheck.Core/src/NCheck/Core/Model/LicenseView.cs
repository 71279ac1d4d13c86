/*
 * Holds a license exchanged as JSON: its status history, its content, and whether a license
 * request is asked for.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NCheck.Core.Model
{
    public class LicenseView
    {
        [JsonProperty("licenseStatus")]
        public List<LicenseStatusLog> LicenseStatus { get; set; }

        [JsonProperty("license")]
        public LicenseContent License { get; set; }

        [JsonProperty("requestLicense")]
        public bool requestLicense { get; set; }

        public LicenseView()
        {
            // Newtonsoft runs this constructor first, so requestLicense stays true unless the JSON
            // sets it.
            requestLicense = true;
        }
    }

}

using System;

namespace NCheck.Core.Model
{
    /// <summary>
    /// Has <see cref="FlagsAttribute"/> as service supports multiple compliance requirements. 
    /// Hence enum values are set to optimal value power of 2
    /// </summary>
    [Flags]
    [Newtonsoft.Json.JsonConverter(typeof(NCheck.Core.Util.JsonEnumConverter<ComplianceValueType>), ComplianceValueType.NONE, "ComplianceValueType")]
    public enum ComplianceValueType
    {
        /// <summary>
        /// No specific compliance requirement configured.
        /// </summary>
        NONE = 0x00,
        LIVENESS = 0x01,
        MASK = 0x02,
        HAT = 0x04
    }
}

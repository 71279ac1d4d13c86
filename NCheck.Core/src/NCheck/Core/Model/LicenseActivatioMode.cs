/*
 * License activation modes, marked Serializable; NONE is 0 and the default.
 */
using System;

namespace NCheck.Core.Model
{
    [Serializable]
    public enum LicenseActivatioMode
    {
        NONE,
        LICENSE,
        DONGLE,
        TRIAL
    }
}

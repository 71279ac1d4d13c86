/*
 * Service kinds, marked Serializable; Cloud is 0 and the default.
 */
using System;

namespace NCheck.Core.Model
{
    [Serializable]
    public enum ServiceType
    {
        Cloud,
        OnPremises,
        Standalone,
        FREE
    }
}

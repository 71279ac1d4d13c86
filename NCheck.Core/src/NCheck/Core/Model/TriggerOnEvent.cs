/*
 * Flags; CHECK_OUT is implicitly 2, and CHECK_IN | ACCESS is 5.
 */
using System;

namespace NCheck.Core.Model
{
    [Flags]
    public enum TriggerOnEvent
    {
        CHECK_IN = 0x1,
        CHECK_OUT,
        ACCESS = 0x4,
        UNIDENTIFIED = 0x8
    }
}

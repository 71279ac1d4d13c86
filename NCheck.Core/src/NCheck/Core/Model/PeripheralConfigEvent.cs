/*
 * Event flags; ANY is 0, and CHECKIN | CHECKOUT is 3.
 */
using System;

namespace NCheck.Core.Model
{
    [Flags]
    public enum PeripheralConfigEvent
    {
        ANY = 0,
        CHECKIN = 1,
        CHECKOUT = 2,
        ACCESS = 4
    }
}

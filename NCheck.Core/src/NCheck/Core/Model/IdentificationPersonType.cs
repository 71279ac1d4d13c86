/*
 * Person type flags; EMPLOYEE | VISITOR gives 3, and Default is 0.
 */
using System;

namespace NCheck.Core.Model
{
    [Flags]
    public enum IdentificationPersonType
    {
        Default = 0,
        EMPLOYEE = 1,
        VISITOR = 2
    }
}

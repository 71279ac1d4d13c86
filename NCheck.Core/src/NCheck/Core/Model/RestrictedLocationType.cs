
/*
 * Restriction kinds: GEO_RESTRICTION is 0 and the default, and PHYSICAL_RESTRICTION is 1.
 */
namespace NCheck.Core.Model
{
    public enum RestrictedLocationType

    {
          GEO_RESTRICTION,
          PHYSICAL_RESTRICTION

    }
}

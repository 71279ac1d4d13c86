/*
 * Location source preferences, ALWAYS_GPS 0 through ALWAYS_PREDEFINED 2.
 */
namespace NCheck.Core.Model
{
    public enum LocationPreference
    {
        ALWAYS_GPS,
        GPS_PREFERED,
        ALWAYS_PREDEFINED

    }
}

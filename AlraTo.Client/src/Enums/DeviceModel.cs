/*
 * Device models; members after EFM_70 take implicit values, so NovaFace is 7 and NovaPass is 13.
 */
namespace AlraTo.Client.Enums
{
    public enum DeviceModel
    {
        Unknown = 0,
        EF45N = 1,
        EF45NX = 2,
        EF45NC = 3,
        EFM45 = 4,
        EF70 = 5,
        EFM_70 = 6,
        NovaFace,
        NovaFace2,
        NovaFace2K,
        Nova_TS2,
        Nova_TS2K,
        NovaCard,
        NovaPass
    }
}

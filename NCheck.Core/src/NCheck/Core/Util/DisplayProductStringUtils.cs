/*
 * Holds the short and long product names as mutable static strings for other code to read;
 * SetProductName switches both to the surveillance wording when the given application name matches
 * the surveillance client.
 */
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Util.URLUtils;

using System.Runtime.CompilerServices;
namespace NCheck.Core.Util
{
    public class DisplayProductStringUtils
    {
        public static string PRODUCT_NAME_SHORT = Resource.ProductNameShort_Str;
        public static string PRODUCT_NAME_LONG = Resource.NCheckBioAttendance_Str;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetProductName(string appName)
        {
            // Any other name, null included, leaves both fields at their current values.
            if (appName == ApplicationConfig.GetApplicationNameFor(ClientType.SURVEILLANCE))
            {
                PRODUCT_NAME_SHORT = string.Format(Resource.NCheckSurveillanceStandard_Str, Resource.ProductNameShort_Str);
                PRODUCT_NAME_LONG = string.Format(Resource.NCheckSurveillanceStandard_Str, Resource.ProductNameShort_Str);
            }
        }
    }
}

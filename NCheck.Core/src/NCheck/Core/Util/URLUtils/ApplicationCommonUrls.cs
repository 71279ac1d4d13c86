/*
 * Constant base web addresses for the vendor site and its cloud service, plus a second cloud
 * address.
 */
namespace NCheck.Core.Util.URLUtils
{
    public class ApplicationCommonUrls
    {
        public const string WEB_URL = "https://www.attendance-vendor.example";

        public const string CLOUD_URL = "https://cloud.attendance-vendor.example";

        public const string CLOUD_URL_CHINESE = "https://cloud.attendance-vendor-cn.example";
    }
}

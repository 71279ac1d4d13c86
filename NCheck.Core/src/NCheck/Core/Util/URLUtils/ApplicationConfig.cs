/*
 * Central product settings. Names for the executables, service, registry and migration assembly
 * are built from one product name, and the application name comes from the client type. Static
 * fields initialise from top to bottom. PRODUCT_NAME and CLIENT_TYPE must therefore stay above
 * APPLICATION_NAME, and APPLICATION_NAME must stay above the fields built from it; otherwise those
 * fields would read null or an unset enum value.
 */
namespace NCheck.Core.Util.URLUtils
{
    using System;
    using System.IO;

    public class ApplicationConfig
    {
        public static readonly string PRODUCT_NAME = "NCheck";

        public static readonly ClientType CLIENT_TYPE = ClientType.STANDARD;

        /// <summary>
        /// With CLIENT_TYPE set to STANDARD this is NCheck, so the exe name becomes NCheck.exe and
        /// the service name NCheckService.
        /// </summary>
        public static readonly string APPLICATION_NAME = GetApplicationName();

        public static readonly string APPLICATION_EXE_NAME = APPLICATION_NAME + ".exe";

        public static readonly string SERVICE_NAME = APPLICATION_NAME + "Service";

        public static readonly string MIN_SERVER_VERSION = "5.2.0.0";

        public static readonly string APP_LITE_NAME = PRODUCT_NAME + "Lite";

        public static readonly string CONTROLPANEL_APP_NAME = PRODUCT_NAME + "ControlPanel";

        public static readonly string CONTROLPANEL_EXE_NAME = CONTROLPANEL_APP_NAME + ".exe";

        public static readonly string CONTROLPANEL_LITE_APP_NAME = PRODUCT_NAME + "ControlPanelLite";

        public static readonly string CONTROLPANEL_LITE_EXE_NAME = CONTROLPANEL_LITE_APP_NAME + ".exe";

        public static readonly string LICENSING_APP_NAME = PRODUCT_NAME + "Licensing";

        public static readonly string LICENSING_EXE_NAME = LICENSING_APP_NAME + ".exe";

        public static readonly string DB_MIGRATION_ASSEMBLY = PRODUCT_NAME + "Database";

        /// <summary>
        /// After escaping, this is the key path SOFTWARE\NCheck with a single backslash.
        /// </summary>
        public static readonly string REGISTRY_PATH = "SOFTWARE\\" + PRODUCT_NAME;

        public static readonly string REGISTRY_LANGUAGE_KEY = PRODUCT_NAME + "Language";

        public static readonly bool IsCloudAllowed = true;

        public static readonly bool IsOnPremisesAllowed = true;

        public static readonly bool IsStandaloneAllowed = true;

        public static readonly bool CanRunClientFromTrayApp = true;

        public static readonly bool EnableBuyNowOption = true;

        public static readonly string SUPPORT_TEXT = "Support(support @attendance-vendor.example)";

        public static readonly string WEB_TEXT = "Web (http://www.attendance-vendor.example)";

        public static readonly string SUPPORT_URL = "mailto:support@attendance-vendor.example";

        public static readonly string WEB_URL = "http://www.attendance-vendor.example";

        public static readonly bool SHOW_HELP_ME_DECIDE_URL = true;

        /// <summary>
        /// Uses the same mapping as GetApplicationNameFor but is fixed to CLIENT_TYPE. It runs
        /// during static initialisation, so it may only read fields declared above
        /// APPLICATION_NAME.
        /// </summary>
        private static string GetApplicationName()
        {
            string result = ApplicationConfig.PRODUCT_NAME;
            switch (ApplicationConfig.CLIENT_TYPE)
            {
                case ClientType.STANDARD:
                    result = ApplicationConfig.PRODUCT_NAME;
                    break;
                case ClientType.SURVEILLANCE:
                    result = ApplicationConfig.PRODUCT_NAME + "Surveillance";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Client types other than STANDARD and SURVEILLANCE fall through the switch and keep the
        /// plain product name.
        /// </summary>
        public static string GetApplicationNameFor(ClientType clientType)
        {
            string result = ApplicationConfig.PRODUCT_NAME;
            switch (clientType)
            {
                case ClientType.STANDARD:
                    result = ApplicationConfig.PRODUCT_NAME;
                    break;
                case ClientType.SURVEILLANCE:
                    result = ApplicationConfig.PRODUCT_NAME + "Surveillance";
                    break;
            }
            return result;
        }

        public static string GetApplicationDataPath()
        {
            // Joins the machine-wide application data folder with APPLICATION_NAME, for example
            // C:\ProgramData\NCheck on a default Windows install. The folder is not created here.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ApplicationConfig.APPLICATION_NAME);
        }

        /// <summary>
        /// STANDARD gives BIO_ATTENDANCE when isLite is true and NCHECK otherwise. SURVEILLANCE
        /// ignores isLite. Any other type returns the mixed-case product name NCheck.
        /// </summary>
        public static string GetRegsiterClientName(ClientType clientType, bool isLite)
        {
            string result = ApplicationConfig.PRODUCT_NAME;
            switch (clientType)
            {
                case ClientType.STANDARD:
                    result = (isLite ? "BIO_ATTENDANCE" : "NCHECK");
                    break;
                case ClientType.SURVEILLANCE:
                    result = "NCHECKSURVEILLANCE";
                    break;
            }
            return result;
        }
    }
}

/*
 * Declares the ClientType enumeration inside a nested URLUtils namespace, so code refers to it as
 * NCheck.Core.Util.URLUtils.ClientType.
 */
namespace NCheck.Core.Util
{
    namespace URLUtils
    {
        /// <summary>
        /// Members take implicit int values from zero in declaration order, so inserting or
        /// reordering members changes any stored or transmitted numeric value.
        /// </summary>
        public enum ClientType
        {
            STANDARD,
            SURVEILLANCE,
            COMMAND_CENTER,
            Mobile,
            EXTERNAL_CLIENT,
            REGISTRATION_CLIENT,
            F50,
            FACETONE,
            Admin,
            PersonalNCheckApp,
            Kiosk,
            Correspondent,
            Standalone,
            Employee,
            WebClient

        }
    }
}

/*
 * Holds one process-wide switch, false until a caller sets it.
 */
namespace Licensing.Util
{
    static class ConfigurationUtil
    {
        static ConfigurationUtil()
        {
            IrisEnabled = false;
        }
        /// <summary>
        /// Settable from anywhere in this assembly, since the class is internal.
        /// </summary>
        public static bool IrisEnabled { get; set; }
    }
}

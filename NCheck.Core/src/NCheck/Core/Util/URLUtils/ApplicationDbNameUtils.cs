/*
 * Database name stems, each ending in an underscore, for offline and standalone setups.
 */
namespace NCheck.Core.Util.URLUtils
{
    public class ApplicationDbNameUtils
    {
        public const string DB_NAME = "ncheckoffline_";
        public const string DB_NAME_STANDALONE = "ncheck_"; 
    }
}

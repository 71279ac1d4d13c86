/*
 * Key/value entry for an external action, rendered as key=value text.
 */
namespace Common.UI.Domain
{
    public class ExecutableData
    {
        public string key { get; set; }
        public string value { get; set; }
        public ExecutableDataType type { get; set; }

        public override string ToString()
        {
            // An empty key drops the "=", so value "5" alone gives "5".
            return string.Format("{0}{1}{2}", string.IsNullOrEmpty(key)?"":key, string.IsNullOrEmpty(key) ? "" : "=", string.IsNullOrEmpty(value) ? "" : value);
        }
    }
}

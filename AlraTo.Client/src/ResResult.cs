/*
 * Result code and message, the same keys as the push server's reply.
 */
namespace AlraTo.Client
{
    public class ResResult
    {
        public int resultCode { get; set; }
        public string resultMsg { get; set; }
    }
}

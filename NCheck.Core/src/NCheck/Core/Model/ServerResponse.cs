/*
 * Result of a server call: the HTTP message, the deserialized value and a connection-failure flag,
 * defaulting to an empty OK response with no failure.
 */
using System.Net.Http;

namespace NCheck.Core.Model
{
    public class ServerResponse<T>
    {
        public HttpResponseMessage Response { get; set; }
        public T ReturnValue { get; set; }
        public bool ClientConnectionFailed { get; set; }
        public ServerResponse()
        {
            this.Response = new HttpResponseMessage()
            {
                StatusCode = System.Net.HttpStatusCode.OK
            };
            this.ClientConnectionFailed = false;
        }
    }
}

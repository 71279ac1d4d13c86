/*
 * Rewrites requests to /executeapi/<method>/<escaped path> so they go straight to the unescaped
 * path on the same scheme, host and port. When the method segment is "post", it forces a JSON
 * content type. It then adds a Bearer token from TokenStore, if one exists, before passing the
 * request on.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace NCheck.Core.Service
{
    public class DeviceAPIClientHandler : DelegatingHandler
    {
        public DeviceAPIClientHandler(HttpMessageHandler innerHandler)
            :base(innerHandler)
        {
        }

        public IAuthTokenStore TokenStore { get; set; }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // checks if the executeapi exists
            // rewrite url
            if (request.RequestUri.PathAndQuery.StartsWith("/executeapi/"))
            {
                // With the leading slash, a four-way split gives "", "executeapi", method and the
                // rest; e.g. /executeapi/post/%2Fa%2Fb gives tokens[2] "post" and tokens[3]
                // "%2Fa%2Fb", which unescapes to /a/b.
                var tokens = request.RequestUri.PathAndQuery.Split(new[] { '/' }, 4);
                
                // % %2f 문제해결 : https://stackoverflow.com/questions/1392876/how-to-decode-a-urlencoded-string-in-asp-net
                string path = tokens.Length.Equals(4) ? $"{request.RequestUri.Scheme}://{request.RequestUri.Host}:{request.RequestUri.Port}" + System.Uri.UnescapeDataString(tokens[3]) : null;

                // A URL with only three segments, such as /executeapi/get, is sent unchanged.
                if (path != null)
                {
                    request.RequestUri = new Uri(path);

                    if (tokens[2].Equals("post"))
                    {
                        request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    }
                }
            }

            // get token
            string token = TokenStore?.GetToken()?.access_token;

            // With no store or no token, the request goes out without an Authorization header.
            if (token != null)
            {
                // set Authentication header
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }

            return await base.SendAsync(request, cancellationToken);
        }
    }
}

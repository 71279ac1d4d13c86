/*
 * Adds Basic authorization to every request it passes on, built from ClientId followed by a colon
 * and encoded in ASCII, then Base64.
 */
using System.Net.Http;
using System.Text;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Threading;

namespace NCheck.Core.Service
{
    // https://stackoverflow.com/questions/35950670/httpclient-sends-empty-authorization-header about refit implementation
    public class TokenClientHandler : DelegatingHandler
    {
        public TokenClientHandler(HttpMessageHandler innerHandler)
            :base(innerHandler)
        {
        }

        public string ClientId { private get; set; }
        public string ClientSecret { private get; set; }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // For ClientId "app" the header is Basic YXBwOg==, the Base64 of "app:"; a null
            // ClientId encodes to just ":".
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", System.Convert.ToBase64String(Encoding.ASCII.GetBytes($"{ClientId}:")));
            return await base.SendAsync(request, cancellationToken);
        }
    }
}

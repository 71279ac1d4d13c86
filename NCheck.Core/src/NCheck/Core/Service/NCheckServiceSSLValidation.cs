/*
 * Carries a server certificate and its policy errors to subscribers through a Prism event. A
 * subscriber sets Accepted and then signals AnswerReadyEvent, so a thread waiting on it can read
 * the decision.
 */
using Prism.Events;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace NCheck.Core.Service
{
    public class NCheckServiceSSLValidationPayload
    {
        public X509Certificate Certificate { get; set; }
        public SslPolicyErrors PolicyErrors { get; set; }

        /// <summary>
        /// Accepted must be set before this is signaled. An AutoResetEvent releases one waiter and
        /// then resets itself.
        /// </summary>
        public AutoResetEvent AnswerReadyEvent { get; set; }
        public bool Accepted { get; set; }
    }

    public class NCheckServiceSSLValidationEvent : PubSubEvent<NCheckServiceSSLValidationPayload>
    {
    }
}

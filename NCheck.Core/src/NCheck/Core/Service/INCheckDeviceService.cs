/*
 * Holds the device API client, sets it up from a server address, client id and device credentials,
 * and tears it down.
 */
using System;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using Refit;
using System.Net.Http.Headers;
using System.Net.Security;
using Newtonsoft.Json;
using System.Security.Authentication;

namespace NCheck.Core.Service
{
    public interface INCheckDeviceService
    {
        /// <summary>
        /// This interface with prefix "api/device/v5"
        /// </summary>
        INCheckDeviceAPI API { get; set; }
        void Initialize(Uri serverUri, string clientId, string deviceUser, string deviceUserPwd);

        void Uninitialize();

        /// <summary>
        /// Decides whether a server certificate carrying the given SSL policy errors is accepted.
        /// </summary>
        Func<X509Certificate2, SslPolicyErrors, bool> FuncServerCertificateCustomValidationCallback { get; set; }
    }
}

/*
 * Supplies an AccessToken and holds a settable callback that judges a server certificate and its
 * SslPolicyErrors.
 */
using NCheck.Core.Model;
using System;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;

namespace NCheck.Core.Service
{
    public interface IAuthTokenStore
    {
        AccessToken GetToken();
        Func<X509Certificate2, System.Net.Security.SslPolicyErrors, bool> ServerCertificateCustomValidationCallback { get; set; }
    }
}

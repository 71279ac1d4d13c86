/*
 * Builds the Refit client for INCheckDeviceAPI from an HttpClientHandler wrapped by
 * DeviceAPIClientHandler. The handler's token store is an OAuthTokenStore, and it checks
 * certificates the same way as the handler, through ValidateServerCertificate. Initialize must run
 * before API is used, and Uninitialize clears API again. JSON bodies use camelCase property names.
 */
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System;
using Refit;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace NCheck.Core.Service
{
    public class NCheckServiceProvider : INCheckDeviceService
    {
        public IAuthTokenStore TokenStore { get; set; }
        public Func<X509Certificate2, SslPolicyErrors, bool> FuncServerCertificateCustomValidationCallback { get; set; }

        public INCheckDeviceAPI API { get; set; }

        public NCheckServiceProvider()
        {
        }

        public void Initialize(Uri serverUri, string clientId, string deviceUser, string deviceUserPwd)
        {
            // A callback set by the caller beforehand is kept; the default accepts only
            // certificates with no policy errors.
            if (this.FuncServerCertificateCustomValidationCallback == null)
            {
                this.FuncServerCertificateCustomValidationCallback = (certificate, sslPolicyErrors) =>
                {
                    return sslPolicyErrors == SslPolicyErrors.None;
                };
            }

            HttpClientHandler handler = new HttpClientHandler();
            // The lambda calls ValidateServerCertificate at each handshake, which reads the
            // property anew, so a callback changed after Initialize still takes effect.
            handler.ServerCertificateCustomValidationCallback = (RequestMessage, X509Certificate2, X509Certificate2Chain, SslPolicyErrors) =>
            {
                return this.ValidateServerCertificate(X509Certificate2, SslPolicyErrors);
            };

            DeviceAPIClientHandler deviceapiHandler = new DeviceAPIClientHandler(handler);

            deviceapiHandler.TokenStore = new OAuthTokenStore(serverUri, clientId, deviceUser, deviceUserPwd, "openid")
            {
                ServerCertificateCustomValidationCallback = (X509Certificate2, SslPolicyErrors) =>
                {
                    return this.ValidateServerCertificate(X509Certificate2, SslPolicyErrors);
                }
            };

            HttpClient httpClient = new HttpClient(deviceapiHandler)
            {
                BaseAddress = serverUri
            };

            // The camelCase resolver turns a property such as DeviceId into deviceId in request
            // and response JSON.
            API = RestService.For<INCheckDeviceAPI>(httpClient, new RefitSettings(new NewtonsoftJsonContentSerializer(
                new JsonSerializerSettings()
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                })));

            // Exposes the same store the handler reads, so callers see the tokens that requests
            // carry.
            this.TokenStore = deviceapiHandler.TokenStore;
        }

        public void Uninitialize()
        {
            this.API = null;
        }

        private bool ValidateServerCertificate(X509Certificate2 certificate, SslPolicyErrors sslPolicyErrors)
        {
            Func<X509Certificate2, SslPolicyErrors, bool> callback = this.FuncServerCertificateCustomValidationCallback;
            // This branch is reached only if the callback property is set to null after
            // Initialize.
            if (callback == null)
            {
                return sslPolicyErrors == SslPolicyErrors.None;
            }
            return callback(certificate, sslPolicyErrors);
        }
    }
}

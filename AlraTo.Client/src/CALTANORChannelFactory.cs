/*
 * Builds a WCF REST channel factory for IRestClient aimed at one host and port, using plain HTTP
 * or HTTPS with a custom server-certificate check. Create must run before GetClient, because it
 * builds the binding and factory from the stored address, port, timeout and credential mode.
 * GetClient opens the factory on demand under a lock and hands out one cached channel. Close drops
 * that channel together with the factory.
 */
using System;
using System.Net;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.Net.Security;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.ServiceModel.Web;
using System.Security.Cryptography.X509Certificates;

namespace AlraTo.Client
{
    /// <summary>
    /// Manages the WebChannelFactory class object of .NET.
    /// </summary>
    internal class CALTANORChannelFactory
    {
        /// <summary>
        /// Guards GetClient and Close so the factory and its cached channel change together.
        /// </summary>
        object _syncLock = new object();

        private WebChannelFactory<IRestClient> _webChannelFactory;
        private string _ipAddress;
        private int _port;
        private int _timeout;
        /// <summary>
        /// Channel cached by GetClient; Close resets it to null so the next channel comes from a
        /// new factory.
        /// </summary>
        private IRestClient _umxClient;

        /// <summary>
        /// Gets the IP Address.
        /// </summary>
        public string IPAddress { get { return _ipAddress; } }
        private HttpClientCredentialType _clientCredentialType;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="port"></param>
        public CALTANORChannelFactory(string ipAddress, int port, HttpClientCredentialType credentialType = HttpClientCredentialType.None)
        {
            _ipAddress = ipAddress;
            _port = port;    

            _umxClient = null;
            _clientCredentialType = credentialType;
        }

        /// <summary>
        /// Create the webchannelfactory.
        /// </summary>
        /// <param name="timeout">Application timeout(ms)</param>
        /// <returns>Success or not.</returns>
        public bool Create(int timeout)
        {
            _timeout = timeout;
            // A negative timeout falls back to 30000 ms; zero is kept as given.
            if (timeout < 0)
            {
                _timeout = 30000;
            }

            // Create the HTTP binding.
            string address = _ipAddress + (_port > 0 ? string.Format(":{0}", _port) : ":9980");
            
            EndpointAddress endpointAddress;

            var httpBinding = new WebHttpBinding();
            // TimeSpan counts 100 ns ticks, 10000 per millisecond, so 30000 ms becomes 300,000,000
            // ticks (30 s); the long literal keeps the product in 64-bit arithmetic.
            httpBinding.SendTimeout = new TimeSpan(10000L * _timeout);
            httpBinding.ReceiveTimeout = new TimeSpan(10000L * _timeout);
            httpBinding.MaxReceivedMessageSize = 20000000; // Set the transfer limit of the HTTP message to 20MB.
            httpBinding.ReaderQuotas.MaxStringContentLength = 20000000; // Maximum length of HTTP message.
            httpBinding.UseDefaultWebProxy = false;

            // Certificate mode turns on transport security (HTTPS) with Basic client credentials;
            // every other mode uses plain HTTP with no security settings.
            if( _clientCredentialType == HttpClientCredentialType.Certificate)
            {
                httpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
                httpBinding.Security.Mode = WebHttpSecurityMode.Transport;

                endpointAddress = new EndpointAddress("https://" + address);                
            }
            else
            {
                endpointAddress = new EndpointAddress("http://" + address);
            }

            // Create the WebChannelFactory.
            _webChannelFactory = new WebChannelFactory<IRestClient>(httpBinding, endpointAddress.Uri);

            if (_clientCredentialType == HttpClientCredentialType.Certificate)
            {
                // Basic credentials carry this fixed user name; no password is set here.
                _webChannelFactory.Credentials.UserName.UserName = "AlraTo";

                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                // Accept only the device certificate, on this factory's requests alone.
                _webChannelFactory.Credentials.ServiceCertificate.SslCertificateAuthentication = new X509ServiceCertificateAuthentication()
                {
                    CertificateValidationMode = X509CertificateValidationMode.Custom,
                    CustomCertificateValidator = new DeviceCertificateValidator()
                };

            }
            // A newly constructed factory is in the Created state, so this reports whether the
            // factory is still unopened and not faulted.
            return (_webChannelFactory.State == CommunicationState.Created);
        }

        private class DeviceCertificateValidator : X509CertificateValidator
        {
            /// <summary>
            /// Accepts the server certificate only when its Subject string matches the expected
            /// text exactly; any other subject throws, and the request fails.
            /// </summary>
            public override void Validate(X509Certificate2 certificate)
            {
                if (certificate.Subject != "E=info@device-vendor.example, CN=\"Device Vendor Co., Ltd.\", O=\"Device Vendor Co., Ltd.\", L=Sample-si, S=Sample-do, C=KR")
                    throw new SecurityTokenValidationException("SSL certificate failed!");
            }
        }

        /// <summary>
        /// Closes the WebChannelFactroy.
        /// </summary>
        public void Close()
        {
            lock (_syncLock)
            {
                // The null check means a second Close does nothing.
                if (_webChannelFactory != null)
                {
                    _webChannelFactory.Close();
                    _webChannelFactory = null;
                    _umxClient = null;
                }
            }
        }

        /// <summary>
        /// Gets the UMXRestClient object.
        /// </summary>
        /// <returns></returns>
        public IRestClient GetClient()
        {
            lock (_syncLock)
            {
                // Opens the factory lazily on first use; if it is still not Opened, Create
                // rebuilds it from the saved address, port, timeout and credential mode.
                if (_webChannelFactory.State != CommunicationState.Opened)
                {
                    _webChannelFactory.Open();
                    if (_webChannelFactory.State != CommunicationState.Opened)
                    {
                        Console.WriteLine("[UMXChannelFactory] The communication state is not 'Opened', so create it again.");
                        this.Create(_timeout);
                    }
                }

                // One channel is created per factory and reused by later calls until Close clears
                // it.
                if (_umxClient == null)
                {
                    return _umxClient = _webChannelFactory.CreateChannel();
                }
                else
                {
                    return _umxClient;
                }
            }
        }
    }
}

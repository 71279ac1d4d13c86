/*
 * Obtains OAuth access tokens through a Refit-generated ITokenService and caches the last one.
 * GetToken returns the cached token while it is unexpired, tries a refresh_token grant once it has
 * expired, and otherwise performs a password grant with the stored user name, password and scope.
 * Each network call runs through Task.Run and is waited on synchronously, and the task is kept in
 * LastAPICallStatus. The HTTP client checks server certificates through ValidateServerCertificate,
 * which can defer to a callback supplied by the caller.
 */
using NCheck.Core.Model;

using Refit;

using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;

namespace NCheck.Core.Service
{
    public class OAuthTokenStore : IAuthTokenStore
    {
        private AccessToken _token = null;
        private readonly ITokenService _tokenService;
        private readonly string _clientId;
        private readonly string _clientSecret = string.Empty;
        private readonly string _userName;
        private readonly string _pwd;
        private readonly string _scope;

        public Func<X509Certificate2, System.Net.Security.SslPolicyErrors, bool> ServerCertificateCustomValidationCallback { get; set; }
        public Task<AccessToken> LastAPICallStatus { get; private set; }

        public OAuthTokenStore(Uri server, string clientId, string userName, string pwd, string scope)
        {
            _userName = userName;
            _pwd = pwd;
            _scope = scope;
            _clientId = clientId;

            //Validate self- signed certificate while accessing server.

            var handler = new TokenClientHandler(new HttpClientHandler()
            {
                ServerCertificateCustomValidationCallback = (message, cert, chain, errors) => ValidateServerCertificate(message, cert, chain, errors)
            });
            handler.ClientId = _clientId;
            var client = new HttpClient(handler);
            client.BaseAddress = server;
            _tokenService = RestService.For<ITokenService>(client, new RefitSettings()
            {
                ContentSerializer = new NewtonsoftJsonContentSerializer(
        new Newtonsoft.Json.JsonSerializerSettings
        {
            ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
        })
            });
        }

        public AccessToken GetToken()
        {
            try
            {
                // A token counts as valid until issued_at plus expires_in seconds: a token issued
                // at 10:00 with expires_in 3600 is returned until just before 11:00, and from
                // 11:00 it goes to the refresh check below.
                if (_token != null && _token.access_token is not null && _token.issued_at.AddSeconds(_token.expires_in) > DateTime.Now)
                {
                    return _token;
                }

                if (_token != null && _token.refresh_token is not null && _token.issued_at.AddSeconds(_token.expires_in) <= DateTime.Now)
                {
                    try
                    {
                        return _token = RefreshToken();
                    }
                    catch (AggregateException)
                    {
                        _token = null; // a refused refresh falls back to the password grant below
                    }
                }

                var options = new Dictionary<string, string>() {
                {"username",_userName},
                {"password",_pwd},
                {"grant_type","password" },
                {"scope",_scope }
            };

                // The first argument is the Base64 of the client id followed by a colon with
                // nothing after it; Wait rethrows any failure wrapped in an AggregateException.
                LastAPICallStatus = Task.Run(async () => await _tokenService.GetToken(Convert.ToBase64String(Encoding.ASCII.GetBytes($"{_clientId}:")), options));
                LastAPICallStatus.Wait();
            }
            catch (AggregateException ex)
            {
                // If any inner exception is a Refit ApiException, GetToken returns null without
                // updating _token. Every other AggregateException is rethrown after Handle has
                // marked all inner exceptions as handled.
                bool isApiException = false;
                ex.Handle((ex) =>
                {
                    if (ex is ApiException)
                    {
                        isApiException = true;
                    }

                    return true; /* do not rethrow the exception */
                });

                if (isApiException)
                {
                    return null;
                }

                throw ex;
            }

            // Stores the password-grant result as the new cached token, so the next call measures
            // expiry from its issued_at.
            return _token = LastAPICallStatus.Result;
        }

        private AccessToken RefreshToken()
        {
            if (_token == null || _token.refresh_token is null)
            {
                return null;
            }

            // Failures from the refresh call come back from Wait wrapped in an AggregateException,
            // which GetToken catches so it can fall back to the password grant.
            LastAPICallStatus = Task.Run(async () => await RefreshTokenAsync());

            LastAPICallStatus.Wait();

            return LastAPICallStatus.Result;
        }

        private async Task<AccessToken> RefreshTokenAsync()
        {
            return await _tokenService.GetToken(Convert.ToBase64String(Encoding.ASCII.GetBytes($"{_clientId}:")), new Dictionary<string, string>()
                {
                    {"client_id", _clientId},
                    {"client_secret", _clientSecret},
                    {"grant_type", "refresh_token"},
                    {"refresh_token", _token.refresh_token}
                });
        }

        /// <summary>
        /// Accepts a certificate that has no policy errors; otherwise the decision goes to
        /// ServerCertificateCustomValidationCallback. The callback is read at handshake time, so
        /// one assigned after construction still applies. With no callback set, the certificate is
        /// rejected.
        /// </summary>
        private bool ValidateServerCertificate(HttpRequestMessage arg1, X509Certificate2 arg2, X509Chain arg3, System.Net.Security.SslPolicyErrors arg4)
        {
            if (arg4 == System.Net.Security.SslPolicyErrors.None)
                return true;
            if (ServerCertificateCustomValidationCallback != null)
                return ServerCertificateCustomValidationCallback(arg2, arg4);
            else
                return false;

        }
    }
}

/*
 * Posts to /oauth/token for an AccessToken, sending the authorization string under the Basic
 * scheme and the dictionary form-encoded.
 */
using NCheck.Core.Model;
using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NCheck.Core.Service
{
    public interface ITokenService
    {

        [Post("/oauth/token")]
        Task<AccessToken> GetToken([Authorize("Basic")]string authorization, [Body(BodySerializationMethod.UrlEncoded)] Dictionary<string, string> data);
    }
}

/*
 * Holds an OAuth token response under its snake_case JSON field names, plus issued_at, which is
 * stamped with local time when the object is created.
 */
using System;

namespace NCheck.Core.Service
{
    /**
     * @see https://stackoverflow.com/a/15190614
     */
    public class AccessToken
    {
        public DateTime issued_at { get; } = DateTime.Now;
        public string access_token { get; set; }
        public string refresh_token { get; set; }
        public string token_type { get; set; }
        public long expires_in { get; set; }
        public string scope { get; set; }
        public string jti { get; set; }
    }
}

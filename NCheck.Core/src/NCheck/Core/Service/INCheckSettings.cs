/*
 * Holds a single read-write Settings object.
 */
using log4net;
using Newtonsoft.Json;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http;
using System.Net.Http.Headers;
using NCheck.Core.Model;

namespace NCheck.Core.Service
{
    public interface INCheckSettings
    {
        Settings Settings { get; set; }
    }
}

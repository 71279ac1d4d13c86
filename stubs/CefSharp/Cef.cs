// Stand-in for CefSharp's global entry points (Cef, CefSettings, CefSharpSettings, cookies), which are
// not served here: no browser engine runs; settings and cookies are kept in memory.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CefSharp.Enums;

namespace CefSharp.Enums
{
    public enum ResultCode
    {
        NormalExit = 0,
        NormalExitProcessNotified = 22
    }
}

namespace CefSharp
{
    public interface IBrowserProcessHandler { }

    public interface ICompletionCallback { }

    public abstract class CefSettingsBase
    {
        public string CachePath { get; set; }

        public IDictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();
    }

    public static class CefSharpSettings
    {
        public static bool WcfEnabled { get; set; }

        public static bool LegacyJavascriptBindingEnabled { get; set; }
    }

    public static class Cef
    {
        private static readonly ICookieManager _globalCookieManager = new CookieManager();

        /// <summary>Null until Initialize is called, then whether it succeeded.</summary>
        public static bool? IsInitialized { get; private set; }

        public static bool Initialize(CefSettingsBase settings, bool performDependencyCheck, IBrowserProcessHandler browserProcessHandler)
        {
            IsInitialized = true;
            return true;
        }

        public static bool Initialize(CefSettingsBase settings)
        {
            return Initialize(settings, true, null);
        }

        public static ResultCode GetExitCode() => ResultCode.NormalExit;

        public static ICookieManager GetGlobalCookieManager(ICompletionCallback callback = null) => _globalCookieManager;
    }

    public class Cookie
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Domain { get; set; }
        public string Path { get; set; }
    }

    public interface ICookieManager
    {
        bool DeleteCookies(string url = null, string name = null);
        Task<bool> SetCookieAsync(string url, Cookie cookie);
        Task<List<Cookie>> VisitAllCookiesAsync();
        Task<bool> FlushStoreAsync();
    }

    /// <summary>Keeps the cookies set on it in memory.</summary>
    public class CookieManager : ICookieManager
    {
        private readonly List<Cookie> _cookies = new List<Cookie>();

        public bool DeleteCookies(string url = null, string name = null)
        {
            lock (_cookies)
                _cookies.RemoveAll(c => name == null || c.Name == name);
            return true;
        }

        public Task<bool> SetCookieAsync(string url, Cookie cookie)
        {
            lock (_cookies)
            {
                _cookies.RemoveAll(c => c.Name == cookie.Name);
                _cookies.Add(cookie);
            }
            return Task.FromResult(true);
        }

        public Task<List<Cookie>> VisitAllCookiesAsync()
        {
            lock (_cookies)
                return Task.FromResult(_cookies.ToList());
        }

        public Task<bool> FlushStoreAsync() => Task.FromResult(true);
    }
}

// Stand-in for CefSharp's process-wide types (Cef, CefSharpSettings, cookies, the handler and
// callback interfaces, the error and result codes), which are not served here: a plain browser
// library that keeps cookies and bound script objects in memory and renders nothing.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CefSharp.Enums
{
    public enum ResultCode
    {
        NormalExit = 0,
        NormalExitProcessNotified = 1
    }
}

namespace CefSharp
{
    public enum CefErrorCode
    {
        None = 0,
        Failed = -2,
        Aborted = -3
    }

    public static class CefSharpSettings
    {
        public static bool WcfEnabled { get; set; }
    }

    public abstract class CefSettingsBase
    {
        public string CachePath { get; set; }

        public IDictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();
    }

    public static class Cef
    {
        private static readonly CookieManager GlobalCookieManager = new CookieManager();

        /// <summary>Null until Initialize is called, then whether it succeeded.</summary>
        public static bool? IsInitialized { get; private set; }

        public static bool Initialize(CefSettingsBase settings)
        {
            IsInitialized = true;
            return true;
        }

        public static Enums.ResultCode GetExitCode() => Enums.ResultCode.NormalExit;

        public static ICookieManager GetGlobalCookieManager() => GlobalCookieManager;
    }

    public class Cookie
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    public interface ICookieManager
    {
        Task<bool> SetCookieAsync(string url, Cookie cookie);
    }

    internal class CookieManager : ICookieManager
    {
        private readonly Dictionary<string, Dictionary<string, Cookie>> _cookies = new Dictionary<string, Dictionary<string, Cookie>>();

        public Task<bool> SetCookieAsync(string url, Cookie cookie)
        {
            lock (_cookies)
            {
                if (!_cookies.TryGetValue(url ?? string.Empty, out var byName))
                    _cookies[url ?? string.Empty] = byName = new Dictionary<string, Cookie>();
                byName[cookie.Name] = cookie;
            }
            return Task.FromResult(true);
        }
    }

    public class BindingOptions
    {
        public static BindingOptions DefaultBinder { get; } = new BindingOptions();
    }

    public class JavascriptBindingSettings
    {
        public bool LegacyBindingEnabled { get; set; }
    }

    public interface IJavascriptObjectRepository
    {
        JavascriptBindingSettings Settings { get; }

        void Register(string name, object objectToBind, bool isAsync, BindingOptions options);
    }

    public class JavascriptObjectRepository : IJavascriptObjectRepository
    {
        private readonly Dictionary<string, object> _objects = new Dictionary<string, object>();

        public JavascriptBindingSettings Settings { get; } = new JavascriptBindingSettings();

        public void Register(string name, object objectToBind, bool isAsync, BindingOptions options)
        {
            if (_objects.ContainsKey(name))
                throw new ArgumentException("Object already bound with name " + name, nameof(name));
            _objects[name] = objectToBind;
        }
    }

    public interface IBrowser
    {
    }

    public interface IFrame
    {
        void ExecuteJavaScriptAsync(string code, string scriptUrl, int startLine);
    }

    public interface ISslInfo
    {
    }

    public interface IRequestCallback
    {
        void Continue(bool allow);
    }

    public interface IRequestHandler
    {
        bool OnCertificateError(IWebBrowser chromiumWebBrowser, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback);
    }

    public interface IDownloadHandler
    {
    }

    /// <summary>The library's default download handler.</summary>
    public class DownloadHandler : IDownloadHandler
    {
    }

    public class FrameLoadStartEventArgs : EventArgs
    {
        public FrameLoadStartEventArgs(string url) { Url = url; }

        public string Url { get; }
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(string url) { Url = url; }

        public string Url { get; }
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public LoadErrorEventArgs(string failedUrl, CefErrorCode errorCode) { FailedUrl = failedUrl; ErrorCode = errorCode; }

        public string FailedUrl { get; }

        public CefErrorCode ErrorCode { get; }
    }

    public class ConsoleMessageEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public interface IWebBrowser : IDisposable
    {
        string Address { get; }

        IJavascriptObjectRepository JavascriptObjectRepository { get; }

        IRequestHandler RequestHandler { get; set; }

        IDownloadHandler DownloadHandler { get; set; }

        event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;

        event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        event EventHandler<LoadErrorEventArgs> LoadError;

        void Load(string url);

        IFrame GetMainFrame();

        void Reload();

        void ShowDevTools();
    }
}

namespace CefSharp.Handler
{
    public class RequestHandler : IRequestHandler
    {
        bool IRequestHandler.OnCertificateError(IWebBrowser chromiumWebBrowser, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
            => OnCertificateError(chromiumWebBrowser, browser, errorCode, requestUrl, sslInfo, callback);

        protected virtual bool OnCertificateError(IWebBrowser chromiumWebBrowser, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
        {
            callback.Continue(false);
            return true;
        }
    }
}

// Stand-in for CefSharp (the embedded Chromium browser: CefSharp, CefSharp.Wpf, CefSharp.Handler, CefSharp.Enums),
// which is not served here: a plain browser control that keeps the address it is told to load and the objects
// registered for its scripts, and shows the address as text; it runs no pages.
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace CefSharp.Enums
{
    public enum ResultCode
    {
        NormalExit = 0,
        NormalExitProcessNotified = 36
    }
}

namespace CefSharp
{
    public enum CefErrorCode
    {
        None = 0,
        CertCommonNameInvalid = -200,
        CertDateInvalid = -201,
        CertAuthorityInvalid = -202
    }

    public interface IBrowser
    {
    }

    public interface ISslInfo
    {
    }

    public interface IRequestCallback : IDisposable
    {
        void Continue(bool allow);
    }

    public interface IRequestHandler
    {
        bool OnCertificateError(IWebBrowser chromiumWebBrowser, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback);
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

        public IReadOnlyDictionary<string, object> Objects => _objects;

        public void Register(string name, object objectToBind, bool isAsync, BindingOptions options)
        {
            _objects[name] = objectToBind;
        }
    }

    public interface IWebBrowser
    {
        IRequestHandler RequestHandler { get; set; }

        IJavascriptObjectRepository JavascriptObjectRepository { get; }

        string Address { get; }

        void Load(string url);
    }

    public abstract class CefSettingsBase
    {
        public string CachePath { get; set; }

        public IDictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();
    }

    public static class CefSharpSettings
    {
        public static bool LegacyJavascriptBindingEnabled { get; set; }

        public static bool WcfEnabled { get; set; }
    }

    public static class Cef
    {
        public static bool? IsInitialized { get; private set; }

        public static bool Initialize(CefSettingsBase settings)
        {
            IsInitialized = true;
            return true;
        }

        public static Enums.ResultCode GetExitCode()
        {
            return Enums.ResultCode.NormalExit;
        }
    }
}

namespace CefSharp.Handler
{
    public class RequestHandler : IRequestHandler
    {
        bool IRequestHandler.OnCertificateError(IWebBrowser chromiumWebBrowser, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
        {
            return OnCertificateError(chromiumWebBrowser, browser, errorCode, requestUrl, sslInfo, callback);
        }

        protected virtual bool OnCertificateError(IWebBrowser chromiumWebBrowser, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
        {
            callback?.Dispose();
            return false;
        }
    }
}

namespace CefSharp.Wpf
{
    public class CefSettings : CefSettingsBase
    {
    }

    public interface IWpfWebBrowser : IWebBrowser
    {
    }

    public class ChromiumWebBrowser : ContentControl, IWpfWebBrowser
    {
        public IRequestHandler RequestHandler { get; set; }

        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();

        public string Address { get; private set; }

        public void Load(string url)
        {
            Address = url;
            Content = url;
        }
    }
}

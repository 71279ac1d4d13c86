// Stand-in for CefSharp's browser interfaces and requests (IWebBrowser, IBrowser, IFrame, IRequest,
// IResponse, events, JavaScript binding), which are not served here: plain types with no engine behind them.
using System;
using System.Collections.Generic;
using System.Text;

namespace CefSharp
{
    public enum CefReturnValue { Cancel = 0, Continue = 1, ContinueAsync = 2 }

    public enum UrlRequestStatus { Unknown = 0, Success, IoPending, Canceled, Failed }

    public enum CefErrorCode { None = 0, Failed = -2, Aborted = -3 }

    [Flags]
    public enum UrlRequestFlags { None = 0, SkipCache = 1, OnlyFromCache = 2, DisableCache = 4, AllowStoredCredentials = 8 }

    public interface IBrowser { }

    public interface ISslInfo { }

    public interface IRequestCallback
    {
        void Continue(bool allow);
        void Cancel();
    }

    public interface IPostData
    {
        IList<byte[]> Elements { get; }
        void AddData(string data);
    }

    public class PostData : IPostData
    {
        public IList<byte[]> Elements { get; } = new List<byte[]>();

        public void AddData(string data) => Elements.Add(Encoding.UTF8.GetBytes(data));
    }

    public interface IRequest
    {
        string Url { get; set; }
        string Method { get; set; }
        UrlRequestFlags Flags { get; set; }
        IPostData PostData { get; }
    }

    public class Request : IRequest
    {
        public string Url { get; set; }
        public string Method { get; set; } = "GET";
        public UrlRequestFlags Flags { get; set; }
        public IPostData PostData { get; set; }
    }

    public interface IResponse
    {
        int StatusCode { get; set; }
    }

    public interface IFrame
    {
        string Url { get; }
        void ExecuteJavaScriptAsync(string code);
        IRequest CreateRequest(bool initializePostData = true);
        void LoadRequest(IRequest request);
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public LoadErrorEventArgs(IFrame frame, CefErrorCode errorCode, string errorText, string failedUrl)
        {
            Frame = frame;
            ErrorCode = errorCode;
            ErrorText = errorText;
            FailedUrl = failedUrl;
        }

        public IFrame Frame { get; }
        public CefErrorCode ErrorCode { get; }
        public string ErrorText { get; }
        public string FailedUrl { get; }
    }

    public class FrameLoadStartEventArgs : EventArgs
    {
        public FrameLoadStartEventArgs(IFrame frame, string url)
        {
            Frame = frame;
            Url = url;
        }

        public IFrame Frame { get; }
        public string Url { get; }
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(IFrame frame, string url, int httpStatusCode)
        {
            Frame = frame;
            Url = url;
            HttpStatusCode = httpStatusCode;
        }

        public IFrame Frame { get; }
        public string Url { get; }
        public int HttpStatusCode { get; }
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
        void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null);
        void UnRegisterAll();
        bool IsBound(string name);
    }

    /// <summary>Keeps the objects registered for the page's scripts by name.</summary>
    public class JavascriptObjectRepository : IJavascriptObjectRepository
    {
        private readonly Dictionary<string, object> _objects = new Dictionary<string, object>();

        public JavascriptBindingSettings Settings { get; } = new JavascriptBindingSettings();

        public void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null) => _objects[name] = objectToBind;

        public void UnRegisterAll() => _objects.Clear();

        public bool IsBound(string name) => _objects.ContainsKey(name);
    }

    public interface IWebBrowser : IDisposable
    {
        string Address { get; }
        IRequestHandler RequestHandler { get; set; }
        IDownloadHandler DownloadHandler { get; set; }
        IJavascriptObjectRepository JavascriptObjectRepository { get; }
        event EventHandler<LoadErrorEventArgs> LoadError;
        event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;
        event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        void Load(string url);
        IFrame GetMainFrame();
        ICookieManager GetCookieManager();
    }

    public static class WebBrowserExtensions
    {
        public static void Reload(this IWebBrowser browser) => browser.Load(browser.Address);

        /// <summary>No developer tools here: there is no engine to inspect.</summary>
        public static void ShowDevTools(this IWebBrowser browser)
        {
        }
    }
}

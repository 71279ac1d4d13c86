// Stand-in for CefSharp.Wpf (ChromiumWebBrowser, IWpfWebBrowser, CefSettings), which is not served here:
// a plain WPF control that keeps the address it is sent and reports each load as started and ended;
// it shows no page.
using System;
using System.Windows;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    public class CefSettings : CefSettingsBase
    {
    }

    public interface IWpfWebBrowser : IWebBrowser
    {
    }

    public class ChromiumWebBrowser : Control, IWpfWebBrowser
    {
        private readonly MainFrame _mainFrame;
        private readonly ICookieManager _cookieManager = Cef.GetGlobalCookieManager(null);

        public ChromiumWebBrowser()
        {
            _mainFrame = new MainFrame(this);
        }

        public string Address { get; set; }
        public IRequestHandler RequestHandler { get; set; }
        public IDownloadHandler DownloadHandler { get; set; }
        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();

        public event EventHandler<LoadErrorEventArgs> LoadError;
        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public void Load(string url)
        {
            Address = url;
            FrameLoadStart?.Invoke(this, new FrameLoadStartEventArgs(_mainFrame, url));
            FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(_mainFrame, url, 0));
        }

        public IFrame GetMainFrame() => _mainFrame;

        public ICookieManager GetCookieManager() => _cookieManager;

        public void Dispose()
        {
        }

        private class MainFrame : IFrame
        {
            private readonly ChromiumWebBrowser _browser;

            public MainFrame(ChromiumWebBrowser browser)
            {
                _browser = browser;
            }

            public string Url => _browser.Address;

            /// <summary>No script engine here: the script is not run.</summary>
            public void ExecuteJavaScriptAsync(string code)
            {
            }

            public IRequest CreateRequest(bool initializePostData = true) => new Request { PostData = initializePostData ? new PostData() : null };

            public void LoadRequest(IRequest request) => _browser.Load(request.Url);
        }
    }
}

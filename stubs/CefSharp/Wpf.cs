// Stand-in for CefSharp.Wpf (ChromiumWebBrowser, IWpfWebBrowser, CefSettings), which is not served here:
// a plain WPF control that loads the address it is given (set or through Load) with a plain HTTP GET, as
// the browser starts once its thread is free, and reports the load as started and ended, or as failed when
// the address cannot be reached; it shows no page and runs no script.
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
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

        private string _address;

        public string Address { get => _address; set => Load(value); }
        public IRequestHandler RequestHandler { get; set; }
        public IDownloadHandler DownloadHandler { get; set; }
        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();

        public event EventHandler<LoadErrorEventArgs> LoadError;
        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public void Load(string url)
        {
            _address = url;
            (SynchronizationContext.Current ?? new SynchronizationContext()).Post(_ => Task.Run(() => Navigate(url)), null);
        }

        private void Navigate(string url)
        {
            int status = 0;
            if (url != null && (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
            {
                try
                {
                    using (var response = (HttpWebResponse)WebRequest.Create(url).GetResponse())
                        status = (int)response.StatusCode;
                }
                catch (WebException ex) when (ex.Response is HttpWebResponse response)
                {
                    status = (int)response.StatusCode;
                }
                catch (Exception ex)
                {
                    LoadError?.Invoke(this, new LoadErrorEventArgs(_mainFrame, CefErrorCode.Failed, ex.Message, url));
                    return;
                }
            }
            FrameLoadStart?.Invoke(this, new FrameLoadStartEventArgs(_mainFrame, url));
            FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(_mainFrame, url, status));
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

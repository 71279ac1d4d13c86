// Stand-in for CefSharp.Wpf (ChromiumWebBrowser, CefSettings), which is not served here: a plain WPF
// control that keeps its address, reports each load as started and ended, and renders no page.
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    public class CefSettings : CefSettingsBase
    {
    }

    public interface IWpfWebBrowser : IWebBrowser
    {
        new string Address { get; set; }
    }

    public class ChromiumWebBrowser : ContentControl, IWpfWebBrowser, IFrame
    {
        private string _address;

        public ChromiumWebBrowser()
        {
            Loaded += (sender, e) => { if (!string.IsNullOrEmpty(_address)) Load(_address); };
        }

        public string Address
        {
            get => _address;
            set => _address = value;
        }

        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();

        public IRequestHandler RequestHandler { get; set; }

        public IDownloadHandler DownloadHandler { get; set; }

        /// <summary>Scripts handed to the main frame, in order.</summary>
        public List<string> ExecutedScripts { get; } = new List<string>();

        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;

        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public event EventHandler<LoadErrorEventArgs> LoadError;

        public void Load(string url)
        {
            _address = url;
            Content = url;
            FrameLoadStart?.Invoke(this, new FrameLoadStartEventArgs(url));
            FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(url));
        }

        public void Reload() => Load(_address);

        public IFrame GetMainFrame() => this;

        public void ExecuteJavaScriptAsync(string code, string scriptUrl, int startLine) => ExecutedScripts.Add(code);

        public void ShowDevTools()
        {
        }

        public void Dispose()
        {
            FrameLoadStart = null;
            FrameLoadEnd = null;
            LoadError = null;
        }
    }
}

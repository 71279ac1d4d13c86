using CefSharp;
using CefSharp.Handler;

namespace ControlPanelUI.ViewModels
{
    public class KioskRequestHandler : RequestHandler
    {
        private readonly KioskResourceRequestHandler _resourceRequestHandler;

        public KioskRequestHandler(KioskResourceRequestHandler resourceRequestHandler)
        {
            _resourceRequestHandler = resourceRequestHandler;
        }

        protected override IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            return _resourceRequestHandler;
        }

        protected override bool OnCertificateError(IWebBrowser chromiumWebBrowser, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
        {
            callback.Continue(false);

            return true;
        }
    }
}

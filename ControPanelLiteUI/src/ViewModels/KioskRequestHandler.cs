/*
 * Cancels, through the callback, each browser request that hits a certificate error.
 */
using CefSharp;
using CefSharp.Handler;

namespace ControPanelLiteUI.ViewModels
{
    public class KioskRequestHandler : RequestHandler
    {
        protected override bool OnCertificateError(IWebBrowser chromiumWebBrowser, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
        {
            // Continue(false) declines the request; returning true tells CEF the callback carries
            // the decision.
            callback.Continue(false);

            return true;
        }
    }
}

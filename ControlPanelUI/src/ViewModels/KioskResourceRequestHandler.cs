/*
 * Handles resource requests in an embedded Chromium browser. Mailto links go to the system's
 * default mail handler and their load is cancelled; the other requests go ahead. Loads of the
 * configured login URL are watched: a GET answered with 200 reads the browser's cookies
 * asynchronously and passes the XSRF-TOKEN value to the parent view model. A POST to that URL, a
 * failure while reading cookies, or a redirect of it sends the browser back to the parent's
 * Address. LoginUrl must be set before the login page loads, or none of the login handling runs.
 */
using System;
using System.Diagnostics;
using System.Linq;
using CefSharp;
using CefSharp.Handler;
using NCheck.Core.LoggerUtil;

namespace ControlPanelUI.ViewModels
{
    public class KioskResourceRequestHandler : ResourceRequestHandler
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// While this is null, every login-URL check is skipped; matching against request URLs
        /// ignores case.
        /// </summary>
        public string LoginUrl { get; set; } = null;

        public ControlPanelUserControlViewModel parent;

        public KioskResourceRequestHandler(ControlPanelUserControlViewModel parent)
        {
            this.parent = parent;
        }

        protected override CefReturnValue OnBeforeResourceLoad(
            IWebBrowser chromiumWebBrowser,
            IBrowser browser,
            IFrame frame,
            IRequest request,
            IRequestCallback callback)
        {
            if (request.Url.StartsWith("mailto:"))
            {
                //This will hand mail to links over to the default mail program.
                Process.Start(request.Url);
                //Doesn't load in kiosk browser
                return CefReturnValue.Cancel;
            }
            return CefReturnValue.Continue;
        }

        protected override void OnResourceLoadComplete(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status,
            long receivedContentLength)
        {
            base.OnResourceLoadComplete(chromiumWebBrowser, browser, frame, request, response, status, receivedContentLength);

            if(LoginUrl != null)
            {
                if (LoginUrl.Equals(request.Url, StringComparison.InvariantCultureIgnoreCase) && request.Method.Equals("GET") && response.StatusCode == 200)
                {
                    //Find request_forgery_protection_token
                    try
                    {
                        // If no XSRF-TOKEN cookie exists, OnLoginLoaded is not called and the
                        // browser stays on the login page.
                        parent.WebBrowser.GetCookieManager().VisitAllCookiesAsync().ContinueWith(t =>
                        {
                            // The continuation runs after the outer try has already returned, so
                            // its own catch is what handles cookie-reading errors.
                            try
                            {
                                if (t.Result.FirstOrDefault(x => x.Name.Equals("XSRF-TOKEN")) != null)
                                    parent.OnLoginLoaded(LoginUrl, t.Result.FirstOrDefault(x => x.Name.Equals("XSRF-TOKEN")).Value);
                            }
                            catch (Exception ex)
                            {
                                Log.Error(ex.Message, ex);
                                chromiumWebBrowser.Load(parent.Address);
                            }
                        });
                    }
                    catch (Exception e)
                    {
                        Log.Error(e.Message, e);
                        chromiumWebBrowser.Load(parent.Address);
                    }
                }
                // This does not check the status code, so any completed POST of the login form
                // sends the browser back to the parent's address.
                if (LoginUrl.Equals(request.Url, StringComparison.InvariantCultureIgnoreCase) && request.Method.Equals("POST"))
                {
                    chromiumWebBrowser.Load(parent.Address);
                }
            }
        }

        protected override void OnResourceRedirect(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, ref string newUrl)
        {
            // Unlike the match on the request URL, the comparison with Address is case-sensitive.
            // When the login URL equals Address, the redirect is followed normally.
            if (LoginUrl != null && LoginUrl.Equals(request.Url, StringComparison.InvariantCultureIgnoreCase) && !LoginUrl.Equals(parent.Address))
                chromiumWebBrowser.Load(parent.Address);
            else
                base.OnResourceRedirect(chromiumWebBrowser, browser, frame, request, response, ref newUrl);
        }
    }
}

/*
 * Hosts a Chromium browser inside a Prism region and connects the web page to the desktop app. On
 * each navigation it does one of three things. With no configured address it sends the region to
 * the server request view. Otherwise, the first time, it creates the browser, starting CEF if
 * needed. On later navigations it pushes biometric results into the page or reloads it. A callback
 * object bound to JavaScript lets the page start face capture (published through the event
 * aggregator) or hand over to the lite client process. Browser load events drive IsLoading, and
 * load errors open one retry/logout dialog at a time, guarded by the shared _dialogShowing flag.
 */
using CefSharp;
using CefSharp.Wpf;
using ControPanelLiteUI;
using ControPanelLiteUI.Domain;
using NCheck.Core.LocaleHelper;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Util;
using URLUtils = NCheck.Core.Util.URLUtils;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
namespace ControPanelLiteUI.ViewModels
{
    public class ControlPanelUserControlViewModel : BindableBase, INavigationAware
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Exposed to the page as "callbackObj" in OnBrowserInit, so calls made from JavaScript
        /// land in the handlers wired in the constructor.
        /// </summary>
        private CallbackObjectForJs _callbackObj;

        private string _address;

        private IWpfWebBrowser _webBrowser;

        private bool _isLoading;
        private bool _connectionError;

        private bool _isBusy;
        private string _statusMsg;
        readonly IRegionManager _regionManager;
        private IEventAggregator _eventAggregater;
        readonly ILicensingService _licensingService;

        public ControlPanelUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregater)
        {
            _regionManager = regionManager;
            _eventAggregater = eventAggregater;
            // Resolved from the global container rather than injected; here it is only used to log
            // which license kind is active.
            _licensingService = ContainerLocator.Container.Resolve<ILicensingService>();

            _callbackObj = new CallbackObjectForJs();
            // Each page-side action is routed to a handler on this view model before the object is
            // handed to the browser.
            _callbackObj.CatpureAction += new Action(OnCaptureRequested);
            _callbackObj.LogoutAction += new Action(OnLogoutRequested);
            _callbackObj.RedirectToAppAction += new Action(OnRedirectToClientRequested);
            _callbackObj.RegisterPeripheralAction += OnRegisterPeripheralRequested;
            Log.Info("Used license type");
            if (_licensingService.IsFree())
            {
                Log.Info("Free license ");
            }
            else
            {
                Log.Info("Production license");

            }
        }
        public string Address
        {
            get { return _address; }
            set { SetProperty(ref _address, value); }
        }

        public IWpfWebBrowser WebBrowser
        {
            get { return _webBrowser; }
            set { SetProperty(ref _webBrowser, value); }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        public bool ConnectionError
        {
            get { return _connectionError; }
            set { SetProperty(ref _connectionError, value); }
        }
        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }
        public string StatusMsg
        {
            get { return _statusMsg; }
            set { SetProperty(ref _statusMsg, value); }
        }
        public ICommand ShowToolsCommand
        {
            get; set;
        }
        private void OnRegisterPeripheralRequested()
        {
        }
        private void OnRedirectToClientRequested()
        {
            Log.Info("Redirect To Client Requested");
            try
            {
                // The lite client is started only when no process with that name is running, so
                // repeated requests do not launch duplicates; either way this app then shuts down.
                if (Process.GetProcessesByName(URLUtils.ApplicationConfig.APP_LITE_NAME).Length == 0)
                {
                    Process.Start($"{URLUtils.ApplicationConfig.APP_LITE_NAME}.exe");
                }
                // Shutdown is queued on the UI dispatcher because callbacks from JavaScript
                // bindings arrive off the UI thread.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Application.Current.Shutdown();
                }));

            }
            catch (Exception e)
            { Log.Error(e); }

        }
        private void OnLogoutRequested()
        {

        }
        /// <summary>
        /// Shared guard so only one error dialog is open at a time; set inside the dispatcher
        /// action and cleared both when the dialog ends and in the closing handler.
        /// </summary>
        bool _dialogShowing = false;
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            try
            {
                // With no address to load, no browser is created and the user is sent to the
                // server request view instead.
                if (string.IsNullOrEmpty(ControlPanelLiteUtils.SETTINGSSTR))
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        _regionManager.RequestNavigate("ContentRegion", "RequestServerUserControl");
                    }));

                }
                else
                {
                    ContinuteWithBrowser(navigationContext);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// The first navigation, with no browser yet, builds and configures it; later navigations
        /// reuse the same browser and only act on the navigation parameters.
        /// </summary>
        private void ContinuteWithBrowser(NavigationContext navigationContext)
        {
            if (WebBrowser == null)
            {
                // Cef.IsInitialized stays null until Initialize has been attempted in this
                // process, so CEF setup runs at most once per process even if a new browser is
                // built later.
                if (!Cef.IsInitialized.HasValue)
                {
                    var settings = new CefSettings
                    {
                        CachePath = Path.Combine(URLUtils.ApplicationConfig.GetApplicationDataPath(), "ControlPanelLiteCache")
                    };
                    settings.CefCommandLineArgs.Add("do-not-de-elevate", "1");

                    if (!Cef.IsInitialized.HasValue && !Cef.Initialize(settings))
                    {
                        var errorCode = Cef.GetExitCode();

                        if (errorCode == CefSharp.Enums.ResultCode.NormalExitProcessNotified)
                        {
                            Log.Error(string.Format("Cef.Initialize failed with {0}, another process is already using cache path", errorCode));
                        }
                        else
                        {
                            Log.Error(string.Format("Cef.Initialize failed with {0}, check the log file for more details.", errorCode));
                        }
                        Application.Current.Shutdown();
                    }
                }
                this.Address = $"{ControlPanelLiteUtils.SETTINGSSTR}";
                // Address is set in the initializer, so the browser starts loading the configured
                // address as soon as it exists.
                this.WebBrowser = new ChromiumWebBrowser() { Address = Address };

                OnBrowserInit();
            }
            else
            {
                // Each EventIdData's RawData is base64-encoded and passed to the page's
                // resultFunction; for example, bytes {1,2,3} become "AQID" and the script run is
                // resultFunction('AQID'). Base64 contains no quote characters, so the
                // single-quoted literal stays intact.
                object result = navigationContext.Parameters["biometricData"];
                object showLogin = navigationContext.Parameters["showLogin"];
                if (result != null)
                {
                    // If the parameter is not a List<EventIdData>, the as-cast yields null and the
                    // loop throws; the exception is caught and logged in OnNavigatedTo.
                    foreach (EventIdData data in (result as List<EventIdData>))
                    {
                        string resultData = Convert.ToBase64String(data.RawData);
                        this.WebBrowser.GetMainFrame().ExecuteJavaScriptAsync($"resultFunction('{resultData}');", "about:blank", 1);
                    }
                }
                if (showLogin != null)
                {
                    // Any non-null showLogin value reloads the current page, whatever its content.
                    this.WebBrowser.Reload();
                }

            }
        }
        private void WebBrowser_ConsoleMessage(object sender, ConsoleMessageEventArgs e)
        {

        }
        private async void OnBrowserInit()
        {
            try
            {
                IsLoading = true;
                // Synchronous binding (isAsync false in the Register call below) relies on WCF in
                // CefSharp, so this switch is set before the object is registered.
                CefSharp.CefSharpSettings.WcfEnabled = true;
                // Legacy binding makes callbackObj available to the page without the page first
                // calling CefSharp.BindObjectAsync.
                WebBrowser.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;
                WebBrowser.JavascriptObjectRepository.Register("callbackObj", _callbackObj, false, BindingOptions.DefaultBinder);
                WebBrowser.FrameLoadEnd += Browser_FrameLoadEnd;
                WebBrowser.FrameLoadStart += WebBrowser_FrameLoadStart;
                WebBrowser.LoadError += WebBrowser_LoadError;
                WebBrowser.RequestHandler = new KioskRequestHandler();
                WebBrowser.DownloadHandler = new DownloadHandler();

                // The two locale cookies are set one after another on the global cookie manager
                // for the configured address, so the page can pick up the app's language; failures
                // after an await are still caught below because the awaits are inside the try.
                ICookieManager mngr = Cef.GetGlobalCookieManager();
                var localeCookie = new Cookie { Name = "LOCALE", Value = LocaleHelper.GetLocaleCookieValue() };
                await mngr.SetCookieAsync(ControlPanelLiteUtils.SETTINGSSTR, localeCookie);
                var cookieLang = new Cookie { Name = "COOKIE_LOCALE_LANG", Value = LocaleHelper.GetLocaleLangCookieValue() };
                await mngr.SetCookieAsync(ControlPanelLiteUtils.SETTINGSSTR, cookieLang);
            }
            catch (Exception e)
            {
                Log.Error(e);
                // IsLoading is cleared here only on failure; on success Browser_FrameLoadEnd
                // clears it.
                IsLoading = false;
            }
        }

        private void WebBrowser_LoadError(object sender, LoadErrorEventArgs e)
        {

            // Aborted errors come from a navigation being superseded, such as the redirect in
            // WebBrowser_FrameLoadStart, so they must not raise the disconnect dialog.
            if (e != null && e.ErrorCode == CefErrorCode.Aborted)
            {
                //Ignore Aborted error
                return;
            }
            string message = Resource.ControlPanelDisconnect_Str;
            ShowMessageDialog(message, BrowserErrorEventHandler);
        }
        private void ShowMessageDialog(string message, MaterialDesignThemes.Wpf.DialogClosingEventHandler closingHandler)
        {
            try
            {
                // The flag is checked once here to avoid queueing work, and again inside the
                // dispatcher action because several errors may queue actions before the first one
                // sets it.
                if (_dialogShowing)
                {
                    return;
                }
                Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
                {

                    try
                    {
                        if (_dialogShowing)
                        {
                            return;
                        }
                        _dialogShowing = true;
                        // DialogHost.Show completes only when the dialog closes; "RootDialog"
                        // selects the dialog host by identifier, and closingHandler receives the
                        // chosen button's parameter.
                        await MaterialDesignThemes.Wpf.DialogHost.Show(new Common.UI.Views.RetryCancelDialogUserControl()
                        {
                            DataContext = new Common.UI.ViewModels.RetryCancelDialogUserControlViewModel()
                            {
                                Message = message,
                                RetryString = Resource.RETRY_Str,
                                CancelString = Resource.LOGOUTUpperCase_Str
                            }
                        }, "RootDialog", closingHandler
                        );

                    }
                    finally
                    {
                        // Cleared in finally so that a dialog that fails to show does not block
                        // later error dialogs.
                        _dialogShowing = false;
                    }

                }));
            }
            catch (Exception dialogEx)
            {
                Log.Error(dialogEx);
            }
        }

        private void BrowserErrorEventHandler(object sender, MaterialDesignThemes.Wpf.DialogClosingEventArgs eventArgs)
        {
            try
            {
                _dialogShowing = false;
                // Cancelling, or a false parameter, exits the app with code -1; a true parameter
                // reloads the browser's current address and marks it as loading again.
                if (eventArgs.IsCancelled || !(bool)eventArgs.Parameter)
                {
                    Application.Current.Shutdown(-1);

                }
                else
                {
                    WebBrowser.Load(WebBrowser.Address);
                    IsLoading = true;
                }

            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void WebBrowser_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
            IsLoading = true;
            try
            {
                IsLoading = true;
                // Both sides are upper-cased so the comparison ignores letter case. A frame
                // starting on the bare cloud root, in any casing, is redirected to SETTINGSSTR +
                // "/admin_home".
                var Dashboard = "dashboard".ToUpper();
                var CloudURL = "https://cloud.talrerel.net/".ToUpper();
                if (e != null)
                {
                    if (!e.Url.ToUpper().EndsWith(Dashboard))
                    {
                        if (e.Url.ToUpper().Equals(CloudURL))
                        {
                            Address = $"{ControlPanelLiteUtils.SETTINGSSTR}/admin_home";
                            WebBrowser.Load(Address);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void Browser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {

            IsLoading = false;
        }

        /// <summary>
        /// Returning true makes Prism reuse this instance for the region, which is why WebBrowser
        /// survives between navigations and ContinuteWithBrowser takes its second branch on return.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            try
            {
                if (navigationContext.Uri.Equals("InitializingUserControl"))
                {
                    if (this._webBrowser != null)
                    {
                        this._webBrowser.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        public void OnCaptureRequested()
        {
            // Publishes START_FACE_ENROLL on the shared event aggregator so subscribers elsewhere
            // can begin face enrollment when the page asks for a capture.
            _eventAggregater.GetEvent<Common.UI.EventAggregators.NCheckWebControlPanelStateChangedEvent>().Publish(new Common.UI.EventAggregators.NCheckWebControlPanelData()
            {
                State = Common.UI.EventAggregators.NCheckWebControlPanelState.START_FACE_ENROLL
            });

        }

        private void ShowDevtools()
        {
            WebBrowser.ShowDevTools();
        }

    }
}

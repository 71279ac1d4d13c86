/*
 * Hosts an embedded Chromium browser that shows a web control panel and connects the page's
 * JavaScript calls to desktop features: biometric and barcode capture, external programs, remote
 * API calls and messages to another process. The constructor starts Cef once per process and wires
 * each event of the callback object to a handler here. OnNavigatedTo reads the navigation
 * parameters and either builds a new browser, which OnBrowserInit sets up with the callback
 * binding, request handlers and fresh cookies, or hands capture results to the page that is
 * already loaded. Capture requests open an enrollment dialog when _isVisitorRegistration is set
 * and publish a state-changed event otherwise. Login, logout and redirect outcomes are written as
 * payloads to a memory-mapped file, and _requestOperation decides whether those payloads ask the
 * other app to take over.
 */
using CefSharp;
using CefSharp.Wpf;
using Common.UI.Domain;
using Common.UI.EventAggregators;
using Common.UI.ViewModels;
using Common.UI.Views;
using ControlPanelUI.Domain;
using log4net;
using log4net.Core;
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;
using NCheck.Core.LocaleHelper;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Util;
using NCheck.Core.Util.URLUtils;
using Newtonsoft.Json;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using ILogger = NCheck.Core.LoggerUtil.ILogger;

namespace ControlPanelUI.ViewModels
{
    public class ControlPanelUserControlViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// The logger is keyed to the declaring type, so its entries carry this class name.
        /// </summary>
        private static readonly ILogger Log = NCheck.Core.LoggerUtil.LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Comes from the "navigateUrl" navigation parameter. It serves as the first browser
        /// address, as the URL the locale cookies are set for, and as the target when the
        /// frame-start handler sends the browser back.
        /// </summary>
        private string _navigateUrl;

        /// <summary>
        /// The object exposed to page scripts as "callbackObj". Its events are wired once in the
        /// constructor, and it is registered again on each new browser in OnBrowserInit.
        /// </summary>
        private CallbackObjectForJs _callbackObj;
        private string _address;
        public string Address { get => _address; set => SetProperty(ref _address, value); }
        private IWpfWebBrowser _webBrowser;
        public IWpfWebBrowser WebBrowser { get => _webBrowser; set => SetProperty(ref _webBrowser, value); }
        private bool _isLoading;
        public bool IsLoading { get => _isLoading; set => SetProperty(ref _isLoading, value); }
        private bool _connectionError;
        public bool ConnectionError { get => _connectionError; set => SetProperty(ref _connectionError, value); }
        private bool _isBusy;
        public bool IsBusy { get => _isBusy; set => SetProperty(ref _isBusy, value); }
        private string _statusMsg;
        public string StatusMsg { get => _statusMsg; set => SetProperty(ref _statusMsg, value); }
        private readonly IRegionManager _regionManager;
        /// <summary>
        /// Used to publish enrollment and attendance events, and to subscribe DoNavigate while this
        /// view is active.
        /// </summary>
        private IEventAggregator _eventAggregater;
        public ICommand ShowToolsCommand { get; set; }

        private ClientInfo _clientInfo;
        /// <summary>
        /// The pending operation name. It is set by NavigateToUrl, by the "requestOperation"
        /// parameter or by the fourth command-line argument. It is consumed and cleared when a
        /// matching completion arrives: "loginRequest" on role set, "visitorAppoitmentRequest" on
        /// capture close.
        /// </summary>
        private string _requestOperation = null;
        /// <summary>
        /// Set to true by OnGetDevicePropertiesRequested and set back to false only when a
        /// "needReload" navigation disposes the browser. While true, capture requests open local
        /// dialogs instead of publishing events.
        /// </summary>
        private bool _isVisitorRegistration = false;
        /// <summary>
        /// Stops a second retry dialog from opening while one is already shown; several load errors
        /// can arrive in quick succession.
        /// </summary>
        private bool _dialogShowing = false;

        private ILicensingService _licensingService;
        /// <summary>
        /// When true, the browser starts at the server's "/login" page, the resource handler gets
        /// that login URL, and load errors switch to the connection-failed view instead of showing
        /// the retry dialog.
        /// </summary>
        private bool _isLoadedOnClient = false;
        /// <summary>
        /// The face, finger or iris enrollment view model currently shown in a dialog. A new
        /// capture request cancels it first, and the closing handler clears it in its finally
        /// block.
        /// </summary>
        private object _currentOpenedBiometricEnrollController = null;

        public ControlPanelUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregater)
        {
            // Client info and licensing come from the global container rather than through
            // constructor injection.
            var container = ContainerLocator.Container;
            _regionManager = regionManager;
            _eventAggregater = eventAggregater;
            _clientInfo = container.Resolve<ClientInfo>();
            _licensingService = container.Resolve<ILicensingService>();

            // IsInitialized has no value until Cef.Initialize has been called. Cef can be
            // initialized only once per process, so later instances of this view model reuse the
            // existing setup.
            if (!Cef.IsInitialized.HasValue)
            {
                CefSharp.Wpf.CefSettings settings = new CefSharp.Wpf.CefSettings();
                // If another process already uses this cache folder, Initialize fails with
                // NormalExitProcessNotified, which the branch below logs separately.
                settings.CachePath = Path.Combine(ApplicationConfig.GetApplicationDataPath(), "ControlPanelCache");
                // Passes the Chromium switch that stops the browser from dropping elevation when
                // the host process runs elevated.
                settings.CefCommandLineArgs.Add("do-not-de-elevate", "1");
                // The second argument asks CefSharp to check for its native dependencies before
                // starting.
                bool result = Cef.Initialize(settings, true, browserProcessHandler: null);
                if (!result)
                {
                    var resultCode = Cef.GetExitCode();
                    if (resultCode == CefSharp.Enums.ResultCode.NormalExitProcessNotified)
                    {
                        Log.Error($"Cef.Initialize failed with {resultCode}, another process is already using cache path");
                    }
                    else
                    {
                        Log.Error($"Cef.Initialize failed with {resultCode}, check the log file for more details.");
                    }

                    // Ends the application when Cef cannot start. Shutdown does not throw, so the
                    // constructor keeps running past this point and still wires the callbacks.
                    System.Windows.Application.Current.Shutdown();
                }
            }

            // Page calls on the bound object arrive on a Cef thread rather than the WPF UI thread,
            // so handlers that touch the UI or the region manager marshal through the Dispatcher.
            _callbackObj = new CallbackObjectForJs();
            _callbackObj.CatpureAction += OnCaptureRequested;
            _callbackObj.CatpureFaceWithGuidanceAction += OnCatpureFaceWithGuidanceRequested;
            _callbackObj.CatpureFingerWithGuidanceAction += OnCatpureFingerWithGuidanceRequested;
            _callbackObj.CatpureIrisWithGuidanceAction += OnCatpureIrisWithGuidanceRequested;
            _callbackObj.CaptureCodeAction += OnCaptureCodeRequested;
            _callbackObj.LogoutAction += OnLogoutRequested;
            _callbackObj.CloseCaptureCodeAction += OnCloseCaptureCodeRequested;
            _callbackObj.RedirectToAppAction += OnRedirectToClientRequested;
            _callbackObj.CatpureIrisAction += OnCaptureIrisRequested;
            _callbackObj.CatpureFingerAction += OnCaptureFpRequested;
            _callbackObj.RegisterPeripheralAction += OnRegisterPeripheralRequested;
            _callbackObj.SetOauthUserRolesAction += OnSetOauthUserRolesRequested;
            // GetDeviceProperties and ExecuteAPI return strings that go straight back to the
            // page's synchronous call.
            _callbackObj.GetDeviceProperties += OnGetDevicePropertiesRequested;
            _callbackObj.ExecuteExternalExe += OnExecuteExternalExeRequested;
            _callbackObj.BarcodeCatpureAction += OnBarcodeCatpureRequested;
            _callbackObj.RFIDCatpureAction += OnRFIDCatpureRequested;
            _callbackObj.LogMessageAction += OnLogMessageRequested;
            _callbackObj.ExecuteAPI += OnExecuteAPI;

            Log.Info($"Used license type");
            // Logs whether the licensing service reports a free or a production license.
            if (_licensingService.IsFree())
            {
                Log.Info($"Free license ");
            }
            else
            {
                Log.Info($"Production license");
            }
        }

        private void OnLogMessageRequested(string tag, string message)
        {
            // The prefix marks lines that come from the page script, so they stand apart from the
            // app's own log entries.
            Log.Info("WEB CONTROL LOG: " + tag + " :" + message);
        }

        private void OnCatpureFaceWithGuidanceRequested(string hint, string title)
        {
            // In visitor registration the face dialog opens on the UI thread with the page's hint.
            // Otherwise START_FACE_ENROLL is published for another part of the app to handle.
            if (_isVisitorRegistration)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    InvokeFaceCaptureDialog(hint);
                });
            }
            else
            {
                _eventAggregater.GetEvent<NCheckWebControlPanelStateChangedEvent>().Publish(new NCheckWebControlPanelData() { State = NCheckWebControlPanelState.START_FACE_ENROLL });
            }
        }

        private void OnCatpureFingerWithGuidanceRequested(string hint, string title)
        {
            // Unlike face capture, guided finger capture does nothing outside visitor
            // registration.
            if (_isVisitorRegistration)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    InvokeFingerCaptureDialog(hint);
                });
            }
        }

        private void OnCatpureIrisWithGuidanceRequested(string hint, string title)
        {
            // Guided iris capture also does nothing outside visitor registration.
            if (_isVisitorRegistration)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    InvokeIrisCaptureDialog(hint);
                });
            }
        }
        /// <summary>
        /// RFID and barcode capture share one view and differ only in the "isBarcode" string. Title
        /// and hint are added only when they are not null. When this view is navigated to again,
        /// ContinuteWithBrowser passes "rfidData" or "barcodeData" on to the page.
        /// </summary>
        private void OnRFIDCatpureRequested(string title, string hint)
        {
            NavigationParameters np = new NavigationParameters();
            np.Add("isBarcode", "false");
            if (title != null) np.Add("title", title);
            if (hint != null) np.Add("hint", hint);

            Application.Current.Dispatcher.Invoke(() =>
            {
                _regionManager.RequestNavigate("ContentRegion", "BarcodeRFIDCaptureUserControl", np);
            });
        }

        private void OnBarcodeCatpureRequested(string title, string hint)
        {
            NavigationParameters np = new NavigationParameters();
            np.Add("isBarcode", "true");
            if (title != null) np.Add("title", title);
            if (hint != null) np.Add("hint", hint);

            Application.Current.Dispatcher.Invoke(() =>
            {
                _regionManager.RequestNavigate("ContentRegion", "BarcodeRFIDCaptureUserControl", np);
            });
        }

        /// <summary>
        /// Handler for NavigationRequestEvent. OnNavigatedTo subscribes it and OnNavigatedFrom
        /// removes it, so other parts of the app can point the browser elsewhere only while this
        /// view is shown.
        /// </summary>
        private void DoNavigate(RequestControlPanelNavigationParams param)
        {
            NavigateToUrl(param.Url, param.RequestOperation);
        }

        /// <summary>
        /// The second argument is base64 text of a UTF-8 JSON array of key/value pairs. For
        /// example, the base64 of [{"Key":"mode","Value":"1"}] becomes one pair, mode=1. Any
        /// failure in decoding, parsing or launching is logged and swallowed, and the page gets no
        /// result.
        /// </summary>
        private void OnExecuteExternalExeRequested(string path, string base64ParamJson)
        {
            try
            {

                byte[] stringAsBytes = System.Convert.FromBase64String(base64ParamJson);
                string param = System.Text.Encoding.UTF8.GetString(stringAsBytes);
                var commandExecuteParameters = JsonConvert.DeserializeObject<List<KeyValuePair<string, string>>>(param);
                Common.UI.Domain.ExternalExecutableUtil.ExecuteExternalExecutable(path, commandExecuteParameters);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private string OnGetDevicePropertiesRequested()
        {
            // anything requested from web app is considered Visitor Registration
            _isVisitorRegistration = true;

            var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;

            CallBackData jsonData = new CallBackData()
            {
                DeviceInfo = settings.RegistrationInfo.DeviceInfo,
                ServiceSettings = settings.RegistrationInfo.ServiceSettings
            };

            var service = ContainerLocator.Container.Resolve<INCheckService>("NCheckRemoteService");
            // A null service or token leaves DeviceToken as "Bearer " with nothing after it,
            // because string concatenation treats null as empty.
            var service_resp = service?.GetAccessToken();
            jsonData.DeviceToken = "Bearer " + service_resp;

            // The page receives one JSON object holding the device info, the service settings and
            // the bearer token.
            string response = JsonConvert.SerializeObject(jsonData);
            return response;
        }

        private string OnExecuteAPI(string path, string method, string requestBody, bool authorize)
        {
            var service = ContainerLocator.Container.Resolve<INCheckService>("NCheckRemoteService");
            // Passes the page's API call to the remote service and returns its ReturnValue as
            // text. A null service returns null to the page.
            return service?.ExecuteAPI(path, method, requestBody, authorize).ReturnValue.ToString();
        }

        private void OnCloseCaptureCodeRequested()
        {
            // Acts only when the pending operation is the appointment request. Clearing
            // _requestOperation here means a second close writes nothing.
            if (!string.IsNullOrEmpty(_requestOperation) && _requestOperation.Equals("visitorAppoitmentRequest"))
            {
                string label = "redirect";
                bool status = false;

                status = true;
                _requestOperation = null;

                string mmfPath = Path.Combine(ApplicationConfig.GetApplicationDataPath(), "mmf");

                // The redirect payload always asks the other app to take over, because status is
                // true whenever this branch runs.
                InterProcessCommunicationUtil.WriteObjectToMMF(mmfPath, new IPCPayLoad()
                {
                    Label = label,
                    RedirectToApp = status
                });
            }
        }

        public void NavigateToUrl(string url, string requestOperation = null)
        {
            // The operation is recorded before the load starts, so callbacks raised by the new
            // page can match it. WebBrowser must already exist.
            _requestOperation = requestOperation;
            WebBrowser.Load(url);
        }

        private void OnRegisterPeripheralRequested()
        {
        }

        private void OnCaptureFpRequested()
        {
            // Same split as face capture: a local dialog in visitor registration, otherwise a
            // START_FINGER_ENROLL event.
            if (_isVisitorRegistration)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    InvokeFingerCaptureDialog();
                });
            }
            else
            {
                _eventAggregater.GetEvent<NCheckWebControlPanelStateChangedEvent>().Publish(new NCheckWebControlPanelData() { State = NCheckWebControlPanelState.START_FINGER_ENROLL });
            }
        }

        private void OnCaptureCodeRequested()
        {
            // Barcode capture always opens the local dialog, whatever the visitor-registration
            // state.
            Application.Current.Dispatcher.Invoke(() =>
            {
                InvokeBarcodeCaptureDialog();
            });
        }

        private void OnSetOauthUserRolesRequested(object obj)
        {
            try
            {
                // A non-string argument gives a null json value. DeserializeObject then throws,
                // and the catch below logs the error.
                string json = obj as string;

                var session = JsonConvert.DeserializeObject<SessionInfo>(json, new CustomArrayConverter<string>());
                // Any role other than these three shuts the app down without writing a payload.
                // For example, role "USER" goes on, while "GUEST" ends the app.
                if (session.CurrentRole != "EMP_ADMIN"
                    && session.CurrentRole != "VISITOR_ADMIN"
                    && session.CurrentRole != "USER")
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        System.Windows.Application.Current.Shutdown();
                    });
                    return;
                }

                string label = "login";
                bool status = false;
                // RedirectToApp is true only when the login was asked for. For example, role
                // "EMP_ADMIN" with _requestOperation "loginRequest" writes Label "login", the
                // session and RedirectToApp true, then clears the operation.
                if (!string.IsNullOrEmpty(_requestOperation) && _requestOperation.Equals("loginRequest"))
                {
                    status = true;
                    _requestOperation = null;
                }

                // The folder is CommonApplicationData, then the application name, then "mmf".
                string PathMMF = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                PathMMF = Path.Combine(PathMMF, ApplicationConfig.APPLICATION_NAME);
                PathMMF = Path.Combine(PathMMF, "mmf");

                InterProcessCommunicationUtil.WriteObjectToMMF(PathMMF, new IPCPayLoad()
                {
                    Label = label,
                    Data = session,
                    RedirectToApp = status
                });
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void OnCaptureIrisRequested()
        {
            // Same split again for iris: a local dialog or a START_IRIS_ENROLL event.
            if (_isVisitorRegistration)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    InvokeIrisCaptureDialog();
                });
            }
            else
            {
                _eventAggregater.GetEvent<NCheckWebControlPanelStateChangedEvent>().Publish(new NCheckWebControlPanelData() { State = NCheckWebControlPanelState.START_IRIS_ENROLL });
            }
        }

        private void OnRedirectToClientRequested()
        {
            try
            {
                // Starts the client executable only when no process with that name is running, so
                // an existing instance is not launched a second time.
                Process[] pname2 = Process.GetProcessesByName(ApplicationConfig.APPLICATION_NAME);
                if (pname2.Length == 0) Process.Start(ApplicationConfig.APPLICATION_NAME + ".exe");
                // BeginInvoke queues the shutdown, so this handler can return to the page call
                // before the app closes.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Application.Current.Shutdown();
                }));

            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void OnLogoutRequested()
        {
            try
            {
                string PathMMF = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                PathMMF = Path.Combine(PathMMF, ApplicationConfig.APPLICATION_NAME);
                PathMMF = Path.Combine(PathMMF, "mmf");

                // The logout payload carries no session data and always sets RedirectToApp.
                InterProcessCommunicationUtil.WriteObjectToMMF(PathMMF, new IPCPayLoad()
                {
                    Label = "logout",
                    RedirectToApp = true
                });
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            try
            {
                // DoNavigate is subscribed each time this view is navigated to, and it is
                // unsubscribed in OnNavigatedFrom.
                _eventAggregater.GetEvent<NavigationRequestEvent>().Subscribe(DoNavigate);

                // True when coming back from the connection-failed view. In that case the
                // parameters are skipped and the browser is rebuilt with the current _navigateUrl.
                bool tryConnect = false;
                if (navigationContext.Parameters != null && navigationContext.Parameters.Count() > 0 && navigationContext.Parameters["tryToConnectFromConnectinFailed"] != null)
                    bool.TryParse((string)navigationContext.Parameters["tryToConnectFromConnectinFailed"], out tryConnect);

                if (!tryConnect)
                {
                    // A null or empty URL leads to the server request view below instead of a
                    // browser.
                    _navigateUrl = (string)navigationContext.Parameters["navigateUrl"];

                    // A pending operation is replaced only when the parameter is present.
                    if (navigationContext.Parameters != null && navigationContext.Parameters.Count() > 0 && navigationContext.Parameters["requestOperation"] != null)
                        _requestOperation = (string)navigationContext.Parameters["requestOperation"];

                    // TryParse writes false into the field when the text is not a boolean, so a
                    // value such as "yes" turns client loading off.
                    if (navigationContext.Parameters != null && navigationContext.Parameters.Count() > 0 && navigationContext.Parameters["isLoadedOnClient"] != null)
                        bool.TryParse((string)navigationContext.Parameters["isLoadedOnClient"], out _isLoadedOnClient);

                    if (navigationContext.Parameters != null && navigationContext.Parameters.Count() > 0 && navigationContext.Parameters["needReload"] != null)
                    {
                        bool needToClosePreviousWindow = false;
                        bool.TryParse((string)navigationContext.Parameters["needReload"], out needToClosePreviousWindow);
                        // A reload disposes the current browser and resets visitor mode.
                        // ContinuteWithBrowser then sees a null WebBrowser and builds a fresh one.
                        if (needToClosePreviousWindow)
                        {
                            if (WebBrowser != null)
                                WebBrowser.Dispose();
                            WebBrowser = null;
                            _isVisitorRegistration = false;
                        }
                    }

                    if (string.IsNullOrEmpty(_navigateUrl))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            _regionManager.RequestNavigate("ContentRegion", "RequestServerUserControl");
                        });
                    }
                    else
                    {
                        ContinuteWithBrowser(navigationContext);
                    }
                }
                else
                {
                    // Dropping the reference makes ContinuteWithBrowser create and set up a new
                    // browser at the same URL.
                    WebBrowser = null;
                    ContinuteWithBrowser(navigationContext);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void ContinuteWithBrowser(NavigationContext navigationContext)
        {
            NCheck.Core.Model.Settings settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            // With no browser, a new one is created and set up. With a browser, the call is a
            // return from a capture view, and its results are handed to the loaded page.
            if (WebBrowser == null)
            {
                Address = _navigateUrl;
                WebBrowser = new ChromiumWebBrowser()
                {
                    Address = _isLoadedOnClient ? settings.RegistrationInfo.ServerUrl + "/login" : Address
                };
                string[] commandLineArgs = Environment.GetCommandLineArgs();
                // Index 0 is the program path, so the fourth argument is at index 3. For example,
                // "app.exe a b loginRequest" sets the operation to "loginRequest".
                if (commandLineArgs != null && commandLineArgs.Length > 3)
                {
                    _requestOperation = commandLineArgs[3];
                }
                OnBrowserInit();
            }
            else
            {
                #region biometric data

                // Each parameter below is read separately, and only the ones that are not null are
                // passed on to the page.
                var bioData = navigationContext.Parameters["biometricData"];
                var showLogin = navigationContext.Parameters["showLogin"];
                var code = navigationContext.Parameters["code"];
                var barcodeData = navigationContext.Parameters["barcodeData"];
                var rfidData = navigationContext.Parameters["rfidData"];


                if (bioData != null)
                {
                    // For each captured item the page's clientCallback gets the type name, the
                    // base64 raw image and the base64 template data.
                    List<EventIdData> eventIdDatas = bioData as List<EventIdData>;
                    foreach (var data in eventIdDatas)
                    {

                        byte[] rawData = data.RawData;
                        string bioDataImage = System.Convert.ToBase64String(rawData);
                        string obdanorPG = System.Convert.ToBase64String(data.TemplateData);

                        WebBrowser.GetMainFrame().ExecuteJavaScriptAsync($"clientCallback('{GetBiometricTypeFromIdDataType(data.PeripheralType)}', '{bioDataImage}', '{obdanorPG}');");
                    }
                }

                if (barcodeData != null)
                {
                    string barcode = barcodeData as string;
                    // JsonConvert.ToString yields a quoted and escaped string literal. For
                    // example, ab"c becomes "ab\"c", so the text cannot break the script.
                    if (!string.IsNullOrEmpty(barcode))
                        WebBrowser.GetMainFrame().ExecuteJavaScriptAsync($"readDataFromClientReturn('barcode', {JsonConvert.ToString(barcode)});");
                }

                if (rfidData != null)
                {
                    string rfid = rfidData as string;
                    if (!string.IsNullOrEmpty(rfid))
                        WebBrowser.GetMainFrame().ExecuteJavaScriptAsync($"readDataFromClientReturn('rfid', {JsonConvert.ToString(rfid)});");
                }

                if (code != null)
                {
                    string cod = code as string;
                    // A "code" parameter reaches the page as a barcode value, the same as
                    // "barcodeData".
                    if (!string.IsNullOrEmpty(cod))
                        WebBrowser.GetMainFrame().ExecuteJavaScriptAsync($"readDataFromClientReturn('barcode', {JsonConvert.ToString(cod)});");
                }

                // Any non-null "showLogin" value reloads the page.
                if (showLogin != null)
                {
                    WebBrowser.Reload();
                }

                #endregion
            }
        }
        private string GetBiometricTypeFromIdDataType(PeripheralType peripheralType)
        {
            // Any type other than FINGER or IRIS, including FACE, maps to "face".
            string bioType = "face";
            if (peripheralType == PeripheralType.FACE)
                bioType = "face";
            else if (peripheralType == PeripheralType.FINGER)
                bioType = "finger";
            else if (peripheralType == PeripheralType.IRIS)
                bioType = "iris";

            return bioType;
        }

        /// <summary>
        /// Runs as async void, so the try block is the only place its errors are caught. IsLoading
        /// stays true until a frame finishes loading.
        /// </summary>
        private async void OnBrowserInit()
        {
            var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            try
            {
                IsLoading = true;
                // isAsync false makes the bound methods synchronous for the page. CefSharp serves
                // synchronous calls over WCF, so that is switched on first. Legacy binding exposes
                // callbackObj without an explicit bind call from the page.
                CefSharpSettings.WcfEnabled = true;
                // Clears earlier registrations so that "callbackObj" can be registered without a
                // name clash.
                WebBrowser.JavascriptObjectRepository.UnRegisterAll();
                WebBrowser.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;
                WebBrowser.JavascriptObjectRepository.Register("callbackObj", _callbackObj, isAsync: false, options: BindingOptions.DefaultBinder);

                WebBrowser.FrameLoadEnd += Browser_FrameLoadEnd;
                WebBrowser.FrameLoadStart += WebBrowser_FrameLoadStart;
                WebBrowser.LoadError += WebBrowser_LoadError;
                // The resource handler holds a reference to this view model. It gets a login URL
                // only when the browser loads on the client.
                KioskResourceRequestHandler resourceHandler = new KioskResourceRequestHandler(this);
                resourceHandler.LoginUrl = _isLoadedOnClient ? settings.RegistrationInfo.ServerUrl + "/login" : null;
                WebBrowser.RequestHandler = new KioskRequestHandler(resourceHandler);
                WebBrowser.DownloadHandler = new Domain.DownloadHandler();

                //reset authentication cookie
                var mngr = Cef.GetGlobalCookieManager(null);
                // Deletes all cookies globally. Waiting on the flush makes the deletion finish
                // before the locale cookies below are set.
                mngr.DeleteCookies();
                mngr.FlushStoreAsync().Wait();

                var cookie = new Cookie()
                {
                    Name = "LOCALE",
                    Value = LocaleHelper.GetLocaleCookieValue(),
                };
                // Both locale cookies are scoped to _navigateUrl, so they are sent only to
                // requests for that site.
                var setResult = await mngr.SetCookieAsync(_navigateUrl, cookie);

                var cookie2 = new Cookie()
                {
                    Name = "COOKIE_LOCALE_LANG",
                    Value = LocaleHelper.GetLocaleLangCookieValue(),
                };
                var setResult2 = await mngr.SetCookieAsync(_navigateUrl, cookie2);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                // On success IsLoading is cleared by Browser_FrameLoadEnd, so it is reset here
                // only on failure.
                IsLoading = false;
            }
        }

        private void WebBrowser_LoadError(object sender, LoadErrorEventArgs e)
        {
            // Aborted loads are ignored, including the one cancelled when the frame-start handler
            // starts a new Load.
            if (e != null && e.ErrorCode == CefErrorCode.Aborted)
            {
                // ignore;
                return;
            }

            // Server-hosted loading shows the retry/logout dialog. Client loading moves to the
            // connection-failed view instead.
            if (_isLoadedOnClient == false)
            {
                string proceedDisconnect = Resource.ControlPanelDisconnect_Str;
                ShowMessageDialog(proceedDisconnect, BrowserErrorEventHandler);
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _regionManager.RequestNavigate("ContentRegion", "ControlPanelConnectionFailedUserControl");
                });
            }
        }

        private void ShowMessageDialog(string message, DialogClosingEventHandler closingHandler)
        {
            try
            {
                // The outer check avoids queueing work when a dialog is already shown. The inner
                // check on the UI thread covers errors that were queued before the flag was set.
                if (_dialogShowing) return;
                Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
                {
                    try
                    {
                        if (_dialogShowing) return;
                        _dialogShowing = true;
                        RetryCancelDialogUserControl view = new RetryCancelDialogUserControl()
                        {
                            DataContext = new RetryCancelDialogUserControlViewModel()
                            {
                                Message = message,
                                RetryString = Resource.RETRY_Str,
                                CancelString = Resource.LOGOUTUpperCase_Str,
                            },
                        };
                        // Waits until the dialog closes, so the finally block clears the flag only
                        // after the user has chosen.
                        var result = await DialogHost.Show(view, "RootDialog", closingHandler);

                    }
                    finally
                    {
                        _dialogShowing = false;
                    }
                }));
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void BrowserErrorEventHandler(object sender, DialogClosingEventArgs eventArgs)
        {
            try
            {
                _dialogShowing = false;
                // Cancel, or a false parameter, exits the app with code -1. A parameter that is
                // not a boolean throws at the cast and is only logged.
                if (eventArgs.IsCancelled || (bool)eventArgs.Parameter == false)
                {
                    Application.Current.Shutdown(-1);
                }
                else
                {

                    // Retry reloads the browser's current address and shows the loading state
                    // again.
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
                // Both comparison strings are upper-cased, so the checks ignore case.
                string url2 = "dashboard".ToUpper();
                string url3 = "https://cloud.example/".ToUpper();
                if (e != null)
                {
                    if (e.Url.ToUpper().EndsWith(url2))
                    {
                    }
                    else if (e.Url.ToUpper().Equals(url3))
                    {
                        Address = _navigateUrl;
                        WebBrowser.Load(Address);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void Browser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            // FrameLoadEnd fires for each frame, so IsLoading turns false as soon as any frame
            // finishes, sub-frames included.
            IsLoading = false;
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Always true, so Prism reuses this instance and its browser whenever this view is the
            // navigation target.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            try
            {
                // The browser is disposed only when leaving for InitializingUserControl, and kept
                // for any other target so it can be reused on return.
                if (navigationContext.Uri.Equals("InitializingUserControl"))
                {
                    if (_webBrowser != null)
                        _webBrowser.Dispose();
                    _webBrowser = null;
                }
                // Publishes REQUEST_START and removes the DoNavigate subscription on every
                // navigation away from this view.
                _eventAggregater.GetEvent<AttendanceStateChangedEvent>().Publish(AttendanceState.REQUEST_START);
                _eventAggregater.GetEvent<NavigationRequestEvent>().Unsubscribe(DoNavigate);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        public void OnCaptureRequested()
        {
            // The local face dialog opens only when the client app is the STANDARD one and visitor
            // registration is active. In every other case a START_FACE_ENROLL event is published.
            if (string.Compare(_clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.STANDARD)) == 0 && _isVisitorRegistration)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    InvokeFaceCaptureDialog();
                });
            }
            else
            {
                _eventAggregater.GetEvent<NCheckWebControlPanelStateChangedEvent>().Publish(new NCheckWebControlPanelData() { State = NCheckWebControlPanelState.START_FACE_ENROLL });
            }
        }

        private async void InvokeFaceCaptureDialog(string hint = null)
        {
            try
            {
                // An open enrollment dialog is cancelled first, and the 500 ms wait runs on the
                // thread pool so the UI thread stays free while it closes.
                if (_currentOpenedBiometricEnrollController != null)
                {
                    CloseOpenedBiometricEnrollController();
                    await Task.Run(() => { System.Threading.Thread.Sleep(500); });
                }
                // PersonID -1 and the visitor flag mark the capture as not tied to an existing
                // person. The results go back to the page through the closing handler.
                FaceImagesEnrollUserControlViewModel faceEnrollUserController = new FaceImagesEnrollUserControlViewModel(_regionManager, _eventAggregater, isVisitorRegistration: true, hint) { PersonID = -1 };
                _currentOpenedBiometricEnrollController = faceEnrollUserController;

                FaceImagesEnrollUserControl view = new FaceImagesEnrollUserControl()
                {
                    DataContext = faceEnrollUserController
                };
                var result = await DialogHost.Show(view, "RootDialog", AddBiometricsImagesClosingEventHandler);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private async void InvokeFingerCaptureDialog(string hint = null)
        {
            try
            {
                // Same close-then-wait step as face capture, so only one enrollment controller is
                // open at a time.
                if (_currentOpenedBiometricEnrollController != null)
                {
                    CloseOpenedBiometricEnrollController();
                    await Task.Run(() => { System.Threading.Thread.Sleep(500); });
                }

                FingerImagesEnrollUserControlViewModel fingerEnrollUserController = new FingerImagesEnrollUserControlViewModel(_regionManager, _eventAggregater, isVisitorRegistration: true, hint) { PersonID = -1 };
                _currentOpenedBiometricEnrollController = fingerEnrollUserController;
                FingerImagesEnrollUserControl view = new FingerImagesEnrollUserControl()
                {
                    DataContext = fingerEnrollUserController
                };
                var result = await DialogHost.Show(view, "RootDialog", AddBiometricsImagesClosingEventHandler);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private async void InvokeIrisCaptureDialog(string hint = null)
        {
            try
            {
                // Same close-then-wait step again before the iris dialog opens.
                if (_currentOpenedBiometricEnrollController != null)
                {
                    CloseOpenedBiometricEnrollController();
                    await Task.Run(() => { System.Threading.Thread.Sleep(500); });
                }
                IrisImagesEnrollUserControlViewModel irisEnrollUserController = new IrisImagesEnrollUserControlViewModel(_regionManager, _eventAggregater, isVisitorRegistration: true, hint) { PersonID = -1 };
                _currentOpenedBiometricEnrollController = irisEnrollUserController;
                IrisImagesEnrollUserControl view = new IrisImagesEnrollUserControl()
                {
                    DataContext = irisEnrollUserController
                };
                var result = await DialogHost.Show(view, "RootDialog", AddBiometricsImagesClosingEventHandler);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void CloseOpenedBiometricEnrollController()
        {
            // Calls Cancel on whichever of the three enrollment types is stored. The field itself
            // is cleared later by the closing handler.
            try
            {
                var faceEnroll = _currentOpenedBiometricEnrollController as FaceImagesEnrollUserControlViewModel;
                if (faceEnroll != null)
                {
                    faceEnroll.Cancel();
                }

                var fingerEnroll = _currentOpenedBiometricEnrollController as FingerImagesEnrollUserControlViewModel;
                if (fingerEnroll != null)
                {
                    fingerEnroll.Cancel();
                }

                var irisEnroll = _currentOpenedBiometricEnrollController as IrisImagesEnrollUserControlViewModel;
                if (irisEnroll != null)
                {
                    irisEnroll.Cancel();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void AddBiometricsImagesClosingEventHandler(object sender, DialogClosingEventArgs eventArgs)
        {
            try
            {
                
                // The dialog's close parameter is the enrollment view model. Its type decides
                // which type name the page receives.
                if (eventArgs != null && eventArgs.Parameter != null)
                {
                    Dictionary<Bitmap, byte[]> imageTemaplateData = null;
                    string peripheralType = "";
                    var faceEnroll = eventArgs.Parameter as FaceImagesEnrollUserControlViewModel;
                    if (faceEnroll != null)
                    {
                        faceEnroll.StopCapturing();
                        imageTemaplateData = faceEnroll.ImageTemaplateData;
                        peripheralType = "face";
                    }

                    var fingerEnroll = eventArgs.Parameter as FingerImagesEnrollUserControlViewModel;
                    if (fingerEnroll != null)
                    {
                        fingerEnroll.StopCapturing();
                        imageTemaplateData = fingerEnroll.ImageTemaplateData;
                        peripheralType = "finger";
                    }

                    var irisEnroll = eventArgs.Parameter as IrisImagesEnrollUserControlViewModel;
                    if (irisEnroll != null)
                    {
                        irisEnroll.StopCapturing();
                        imageTemaplateData = irisEnroll.ImageTemaplateData;
                        peripheralType = "iris";
                    }

                    if (imageTemaplateData.Count > 0 && !string.IsNullOrEmpty(peripheralType))
                    {
                        // Each image is saved as JPEG, base64-encoded and sent together with its
                        // base64 template, one clientCallback call for each pair.
                        foreach (KeyValuePair<Bitmap, byte[]> pair in imageTemaplateData)
                        {
                            MemoryStream stream = new MemoryStream();
                            pair.Key.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);

                            byte[] buffer = stream.ToArray();
                            string bioDataImage = System.Convert.ToBase64String(buffer);
                            string obdanorPG = System.Convert.ToBase64String(pair.Value);

                            // Base64 text has no quote characters, so single quotes around the
                            // values need no escaping.
                            WebBrowser.GetMainFrame().ExecuteJavaScriptAsync($"clientCallback('{peripheralType}', '{bioDataImage}', '{obdanorPG}');");
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                // Cleared even after an error, so the next capture request does not try to cancel
                // a dialog that has already closed.
                _currentOpenedBiometricEnrollController = null;
            }
        }

        private async void InvokeBarcodeCaptureDialog()
        {
            try
            {
                // isDialog tells the capture view model that it runs inside the dialog host rather
                // than as a region view.
                Views.BarcodeQrCodeCaptureUserControl view = new Views.BarcodeQrCodeCaptureUserControl()
                {
                    DataContext = new BarcodeQrCodeCaptureUserControlViewModel(_regionManager, _eventAggregater, isDialog: true)
                };
                var result = await DialogHost.Show(view, "RootDialog", AddBarcodeClosingEventHandler);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void AddBarcodeClosingEventHandler(object sender, DialogClosingEventArgs eventArgs)
        {
            try
            {
                if (eventArgs != null && eventArgs.Parameter != null)
                {

                    var barcodeVM = eventArgs.Parameter as BarcodeQrCodeCaptureUserControlViewModel;
                    if (barcodeVM != null)
                    {
                        barcodeVM.StopCapturing();
                        // The captured code goes to the page escaped as a JSON string literal, and
                        // only when it is not empty.
                        string code = barcodeVM.CapturedCode;
                        if (!string.IsNullOrEmpty(code))
                            WebBrowser.GetMainFrame().ExecuteJavaScriptAsync($"readDataFromClientReturn('barcode', {JsonConvert.ToString(code)});");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        public void OnLoginLoaded(string url, string csrfToken)
        {
            var frame = WebBrowser.GetMainFrame();
            // The true argument creates a request object that can be changed before it is sent.
            var request = frame.CreateRequest(true);

            var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;

            request.Url = url;
            request.Method = "POST";
            request.Flags = UrlRequestFlags.AllowStoredCredentials;
            // Sends a form-encoded login with the device credentials and the CSRF token. Null
            // values are sent as empty text, and escaping turns "a b" into "a%20b".
            request.PostData.AddData(
                $"username={Uri.EscapeDataString(settings.RegistrationInfo.DeviceUsername ?? string.Empty)}&password={Uri.EscapeDataString(settings.RegistrationInfo.DevicePassword ?? string.Empty)}&_csrf={Uri.EscapeDataString(csrfToken ?? string.Empty)}"
            );
            frame.LoadRequest(request);
        }
        private void ShowDevtools()
        {
            // Opens the Chromium developer tools only when a browser exists.
            if (WebBrowser != null)
                WebBrowser.ShowDevTools();
        }
    }
}

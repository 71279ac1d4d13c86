/*
 * Manages the lifecycle of a panel that groups capture peripherals. On load it sets up the
 * embedded Chromium runtime once per process, builds a browser whose script callbacks return
 * device configuration and event data, and subscribes to data-service responses until unload.
 * UpdatePeripheralGroup pushes refreshed peripheral records into the reusable view models and
 * rebuilds the view controls. It keeps packing rectangles only for the keyboard controls, which
 * LoadApp scales into the grid size that SizeChanged records. Captured register events go through
 * UpdateRegisterEvent, which treats PeripheralGroupInfo's IsDataReady, NeedVerification and
 * Results as shared state to decide whether to submit, wait for a second capture or ignore the
 * capture.
 */
#region Using Directives

using URLUtils = NCheck.Core.Util.URLUtils;
using Common.UI.EventAggregators;
using CyviLin.Events;
using Common.UI.ViewModels;
using Common.UI.Views;
using ControlPanelUI.Domain;

using CefSharp;
using CefSharp.Wpf;

using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Util;

using Prism.Events;
using Prism.Mvvm;

using RectpackSharp;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

#endregion


namespace CyviLin.ViewModels
{
    public partial class PeripheralGroupUserControlViewModel : BindableBase
    {
        #region Commands

        /// <summary>
        /// Re-applies the detection switches to every reusable view model. Cameras get face and
        /// barcode detection according to the peripheral types they hold. Finger, iris and external
        /// scanners take their value from IsDetectFacesEnabled, and user-id scanners take their
        /// Enter switch from IsCaptureOnTypingEnabled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnableDetectionOfAllPeripherals()
        {
            foreach (var cam in ReusableCameraCollection)
            {
                // A camera may hold both FACE and BARCODE entries, so the two checks run
                // independently rather than as else-if.
                if (cam.Peripheral.Keys.Contains(PeripheralType.FACE))
                {
                    if (PeripheralGroupInfo.PeripheralConfiguration.CaptureIdFirst.HasValue)
                    {
                        bool captureIdFirst = PeripheralGroupInfo.PeripheralConfiguration.CaptureIdFirst.Value;
                    }

                    cam.EnableDetectFaces = IsDetectFacesEnabled();
                }
                if (cam.Peripheral.Keys.Contains(PeripheralType.BARCODE))
                {
                    if (PeripheralGroupInfo.PeripheralConfiguration.CaptureIdFirst.HasValue)
                    {
                        bool captureIdFirst = PeripheralGroupInfo.PeripheralConfiguration.CaptureIdFirst.Value;
                    }

                    cam.EnableDetectBarcode = IsCaptureOnTypingEnabled();
                }
            }
            foreach (var fp in ReusableFingerCollection)
            {
                if (PeripheralGroupInfo.PeripheralConfiguration.CaptureIdFirst.HasValue)
                {
                    bool captureIdFirst = PeripheralGroupInfo.PeripheralConfiguration.CaptureIdFirst.Value;
                }

                fp.EnableDetectFingers = IsDetectFacesEnabled();
            }
            foreach (var iris in ReusableIrisCollection)
            {
                if (PeripheralGroupInfo.PeripheralConfiguration.CaptureIdFirst.HasValue)
                {
                    bool captureIdFirst = PeripheralGroupInfo.PeripheralConfiguration.CaptureIdFirst.Value;
                }

                iris.EnableDetectIrises = IsDetectFacesEnabled();
            }
            foreach (var ext in ReusableExternalScannerCollection)
            {
                if (PeripheralGroupInfo.PeripheralConfiguration.CaptureIdFirst.HasValue)
                {
                    bool captureIdFirst = PeripheralGroupInfo.PeripheralConfiguration.CaptureIdFirst.Value;
                }

                ext.EnableDetectModalities = IsDetectFacesEnabled();
            }
            foreach (var usrId in this.ReusableUserIdScannerCollection)
            {
                if (PeripheralGroupInfo.PeripheralConfiguration.CaptureIdFirst.HasValue)
                {
                    bool captureIdFirst = PeripheralGroupInfo.PeripheralConfiguration.CaptureIdFirst.Value;
                }

                usrId.EnableEnter = IsCaptureOnTypingEnabled();
            }
        }

        #endregion

        #region MethodCollectors

        /// <summary>
        /// Runs when the view loads. Runtime setup happens only while Cef.IsInitialized has no
        /// value, that is, before any initialization attempt. Later loads skip straight to building
        /// a new browser and wiring its callbacks.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Loaded()
        {
            if (!Cef.IsInitialized.HasValue)
            {
                // The browser cache is kept in a fixed folder under the application data path.
                var settings = new CefSettings
                {
                    CachePath = Path.Combine(URLUtils.ApplicationConfig.GetApplicationDataPath(), "NCheckAdminEmbeddedCache")
                };

                // Lets page media start playing without a user gesture.
                settings.CefCommandLineArgs.Add("autoplay-policy", "no-user-gesture-required");
                // Do not de-elevate the Renderer Process.
                settings.CefCommandLineArgs.Add("do-not-de-elevate", "1");

                if (!Cef.IsInitialized.HasValue)
                {
                    bool isInitialized = true;

                    // Initialization is run through the application dispatcher so it happens on
                    // the UI thread. Invoke blocks until the lambda finishes, so isInitialized
                    // holds the real result when it is tested below.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        isInitialized = Cef.Initialize(settings);
                        CefSharpSettings.LegacyJavascriptBindingEnabled = true;
                    });

                    if (!isInitialized)
                    {
                        // The exit code explains the failure. NormalExitProcessNotified is logged
                        // as another process holding the same cache path.
                        var resultCode = Cef.GetExitCode();

                        if (resultCode == CefSharp.Enums.ResultCode.NormalExitProcessNotified)
                        {
                            logger.Error($"Cef.Initialize failed with {resultCode}, another process is already using cache path");
                        }
                        else
                        {
                            logger.Error($"Cef.Initialize failed with {resultCode}, check the log file for more details.");
                        }
                    }
                }
            }

            // Each load creates a fresh browser instance in WebBrowser.
            WebBrowser = new ChromiumWebBrowser();

            WebBrowser.RequestHandler = new ControlPanelUI.ViewModels.KioskRequestHandler(new ControlPanelUI.ViewModels.KioskResourceRequestHandler(null));

            // Script requests on the callback object for device properties and event report data
            // are answered by BuildControlPanelConfiguration and BuildCallbackMetaInfo.
            _CallbackObjectForJs.GetDeviceProperties += this.BuildControlPanelConfiguration;

            _CallbackObjectForJs.GetEventReportData += this.BuildCallbackMetaInfo;

            CefSharpSettings.WcfEnabled = true;

            WebBrowser.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;

            // Page script reaches the callback object under the name callbackObj, which relies on
            // the legacy binding switch set just above.
            WebBrowser.JavascriptObjectRepository.Register("callbackObj", _CallbackObjectForJs, false, BindingOptions.DefaultBinder);

            logger.Info("Subscribing to ServiceResponseEvent");
            // Handlers are delivered on the UI thread. Unloaded removes this same subscription.
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Subscribe(this.OnDataServiceResponseReceived, ThreadOption.UIThread);
        }

        /// <summary>
        /// Records the grid's size as the layout target: width goes into CameraListCapacity and
        /// height into CameraListCount, both truncated to uint. A null grid is ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SizeChanged(Grid grid)
        {
            if (grid == null)
            {
                return;
            }

            if (grid.ActualWidth != double.NaN && grid.ActualHeight != double.NaN)
            {
                // The cast truncates, so a width of 640.7 becomes 640.
                CameraListCapacity = (uint)grid.ActualWidth;
                CameraListCount = (uint)grid.ActualHeight;

                //HandleCornerCases
                if (CameraListCapacity > 0 && CameraListCount <= 0)
                {
                    CameraListCount = CameraListCapacity;
                }
                else if (CameraListCount > 0 && CameraListCapacity <= 0)
                {
                    CameraListCapacity = CameraListCount;
                }

                LoadApp();
            }
        }

        /// <summary>
        /// Scales the packing rectangles so they fill the CameraListCapacity by CameraListCount
        /// area, then applies their packed positions and sizes to Controls. Nothing changes when
        /// there are no rectangles.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadApp()
        {
            if (CameraListPositions.Count <= 0)
            {
                return;
            }

            var rectanglesArr = CameraListPositions.ToArray();

            // This first pack is unbounded and only measures the area the unscaled rectangles take
            // up.
            RectanglePacker.Pack(rectanglesArr, out var packingResults, PackingHints.FindBest, 1d);

            // The scale is the square root of target area over packed area, so the scaled layout
            // covers about the whole target. Example: one 24x12 rectangle packs to area 288, and a
            // 480x240 grid gives sqrt(115200 / 288) = 20, i.e. 480x240.
            var idealScale = Math.Sqrt((double)CameraListCapacity * CameraListCount / packingResults.Area);

            var status = true;

            while (status)
            {
                // Once the scale falls below 0.05 the method gives up and leaves Controls as they
                // were.
                if (idealScale < 0.05)
                {
                    return;
                }

                // The bounded pack throws when the scaled rectangles do not fit the target. Each
                // failure shrinks the scale by 4% and retries, for example 20, then 19.2, then
                // about 18.43.
                try
                {
                    for (int i = 0; i < rectanglesArr.Length; i++)
                    {
                        // Sizes are recomputed from the unscaled CameraListPositions on every
                        // attempt, so truncation does not build up across retries.
                        rectanglesArr[i].Width = (uint)(CameraListPositions[i].Width * idealScale);
                        rectanglesArr[i].Height = (uint)(CameraListPositions[i].Height * idealScale);
                    }

                    RectanglePacker.Pack(rectanglesArr, out packingResults, PackingHints.FindBest, 1d, 1, CameraListCapacity, CameraListCount);

                    status = false;
                }
                catch (Exception)
                {
                    idealScale *= 0.96;
                }
            }

            ObservableCollection<FrameworkElement> tempControls = new ObservableCollection<FrameworkElement>();

            // Width and height ratios are computed separately, so the packed bounding box is
            // stretched to the exact target. For example, a target width of 480 over a packed
            // width of 460 gives about 1.043, and aspect ratios may change.
            double ratioWidth = (double)CameraListCapacity / (packingResults.Width);

            double ratioHeight = (double)CameraListCount / (packingResults.Height);

            for (int i = 0; i < rectanglesArr.Length; i++)
            {
                // Controls must have at least as many entries as rectanglesArr and are matched to
                // them by index. UpdatePeripheralGroup keeps both the same length.
                Controls[i].Width = rectanglesArr[i].Width * ratioWidth;
                Controls[i].Height = rectanglesArr[i].Height * ratioHeight;
                Controls[i].Margin = new Thickness
                (rectanglesArr[i].X * ratioWidth, rectanglesArr[i].Y * ratioHeight, 0, 0);
                // Left and top alignment make the margin act as an absolute offset inside the
                // grid.
                Controls[i].HorizontalAlignment = HorizontalAlignment.Left;
                Controls[i].VerticalAlignment = VerticalAlignment.Top;
                tempControls.Add(Controls[i]);
            }

            // Controls is replaced by a new collection holding the same elements instead of being
            // changed in place.
            Controls = tempControls;
        }

        /// <summary>
        /// Refreshes the reusable view models from the device's peripheral list and rebuilds the
        /// view controls. It returns early when any link from _settings down to Peripherals is
        /// null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdatePeripheralGroup()
        {
            List<Peripheral> peripherals = null;

            if (_settings != null && _settings.RegistrationInfo != null && _settings.RegistrationInfo.DeviceInfo != null &&
                _settings.RegistrationInfo.DeviceInfo.Peripherals != null)
            {
                peripherals = _settings.RegistrationInfo.DeviceInfo.Peripherals;
            }

            if (peripherals == null)
            {
                return;
            }

            try
            {
                var allCams = peripherals.Where(x => x.PeripheralType == PeripheralType.FACE || x.PeripheralType == PeripheralType.BARCODE).ToList();

                foreach (var updatedCam in allCams)
                {
                    // A camera matches when any of its peripherals has the same PeripheralCode.
                    // Records with no matching view model are skipped and no new view model is
                    // created.
                    var cam = ReusableCameraCollection.Where(c => c.Peripheral.Values.Any(p => p.PeripheralCode == updatedCam.PeripheralCode)).FirstOrDefault();

                    if (cam != null)
                    {
                        cam.UpdatePeripheral(updatedCam);
                    }
                }

                var allFPs = peripherals.Where(x => x.PeripheralType == PeripheralType.FINGER).ToList();

                foreach (var updatedFp in allFPs)
                {
                    // The null-conditional skips view models that have no peripheral assigned.
                    var fp = ReusableFingerCollection.Where(c => c.Peripheral?.PeripheralCode == updatedFp.PeripheralCode).FirstOrDefault();

                    if (fp != null)
                    {
                        fp.UpdatePeripheral(updatedFp);
                    }
                }

                var allIrisp = peripherals.Where(x => x.PeripheralType == PeripheralType.IRIS).ToList();

                foreach (var updatedIrisp in allIrisp)
                {
                    var iris = ReusableIrisCollection.Where(c => c.Peripheral?.PeripheralCode == updatedIrisp.PeripheralCode).FirstOrDefault();

                    if (iris != null)
                    {
                        iris.UpdatePeripheral(updatedIrisp);
                    }
                }

                var allExternalp = peripherals.Where(x => x.PeripheralType == PeripheralType.External).ToList();

                foreach (var updatedExternalp in allExternalp)
                {
                    var ext = ReusableExternalScannerCollection.Where(c => c.Peripheral?.PeripheralCode == updatedExternalp.PeripheralCode).FirstOrDefault();

                    if (ext != null)
                    {
                        ext.UpdatePeripheral(updatedExternalp);
                    }
                }

                // Every call builds a fresh user control for each view model and a packing
                // rectangle with the same index.
                List<FrameworkElement> controls = new List<FrameworkElement>();
                List<FrameworkElement> userIdscanner = new List<FrameworkElement>();

                CameraListPositions.Clear();
                foreach (var ctrl in ReusableUserIdScannerCollection)
                {
                    controls.Add(new ReusableKeyboardUserControl() { DataContext = ctrl });
                    // Keyboard, finger, iris and external controls use a 24x12 base rectangle, and
                    // cameras use 32x24. The id is the current count, which equals the control's
                    // index.
                    CameraListPositions.Add(new PackingRectangle(0, 0, 24, 12, CameraListPositions.Count));
                }

                foreach (var ctrl in ReusableCameraCollection)
                {
                    controls.Add(new ReusableCameraUserControl() { DataContext = ctrl });
                    CameraListPositions.Add(new PackingRectangle(0, 0, 32, 24, CameraListPositions.Count));
                }

                foreach (var ctrl in ReusableFingerCollection)
                {
                    controls.Add(new ReusableFingerUserControl() { DataContext = ctrl });
                    CameraListPositions.Add(new PackingRectangle(0, 0, 24, 12, CameraListPositions.Count));
                }

                foreach (var ctrl in ReusableIrisCollection)
                {
                    controls.Add(new ReusableIrisUserControl() { DataContext = ctrl });
                    CameraListPositions.Add(new PackingRectangle(0, 0, 24, 12, CameraListPositions.Count));
                }

                foreach (var ctrl in ReusableExternalScannerCollection)
                {
                    controls.Add(new ReusableExternalPeripheralUserControl() { DataContext = ctrl });
                    CameraListPositions.Add(new PackingRectangle(0, 0, 24, 12, CameraListPositions.Count));
                }

                if (controls.Count > 0)
                {
                    // Keyboard controls were added first, so they are the leading items.
                    // RemoveRange drops them from controls and drops every rectangle after them.
                    // Example: 1 keyboard, 2 cameras and 1 finger give Controls 1 keyboard,
                    // SecondaryControls 3 controls, and a single 24x12 rectangle.
                    userIdscanner = controls?.Where(c => c is ReusableKeyboardUserControl).ToList();
                    controls.RemoveRange(0, userIdscanner.Count);
                    CameraListPositions.RemoveRange(userIdscanner.Count, CameraListPositions.Count - userIdscanner.Count);
                 }

                Controls = new ObservableCollection<FrameworkElement>(userIdscanner);
                SecondaryControls = new ObservableCollection<FrameworkElement>(controls);

                // Layout runs here only after SizeChanged has supplied a non-zero target. Before
                // that, SizeChanged triggers it instead.
                if (CameraListCapacity > 0 && CameraListCount > 0)
                {
                    LoadApp();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Removes the response subscription added in Loaded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Unloaded()
        {
            logger.Info("Unsubscribing ServiceResponseEvent");
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Unsubscribe(this.OnDataServiceResponseReceived);
        }

        /// <summary>
        /// Reads the RawLivenessSupport setting, which defaults to false. When it is on, the result
        /// holds only if the first result has register data with a FACE entry carrying raw data,
        /// plus either a FINGER entry or a Person on the device info.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsRawLivenessSupportEnabled()
        {
            var result = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.RawLivenessSupport, false);

            if (result)
            {
                var eventFpIdData = this.PeripheralGroupInfo.Results?.FirstOrDefault()?.RegisterEventIdData?.FirstOrDefault(x => x.PeripheralType == PeripheralType.FINGER);
                var eventFaceIdData = this.PeripheralGroupInfo.Results?.FirstOrDefault()?.RegisterEventIdData?.FirstOrDefault(x => x.PeripheralType == PeripheralType.FACE);

                result = this.PeripheralGroupInfo.Results != null && this.PeripheralGroupInfo.Results.FirstOrDefault()?.RegisterEventIdData != null &&
                    (eventFpIdData != null || this._settings.RegistrationInfo.DeviceInfo.Person != null) && eventFaceIdData != null &&
                     eventFaceIdData.RawData != null;
            }

            return result;
        }

        /// <summary>
        /// Handles a data-service response on a thread-pool task. async void means the event
        /// aggregator does not wait for it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void OnDataServiceResponseReceived(NCheckDataServicePayload payload)
        {
            await Task.Run(() =>
            {
                // The retry interval is in seconds, and non-positive values fall back to 5. A
                // setting of 3 sleeps 3000 ms before the checks below.
                int sleepTimeComingFromSetting = DeviceSettingsUtils.GetValueAndCovertFor<int>(ServiceSettingKey.RetryInterval, 5);

                if (sleepTimeComingFromSetting <= 0)
                {
                    sleepTimeComingFromSetting = 5;
                }

                System.Threading.Thread.Sleep(sleepTimeComingFromSetting * 1000);

                bool detectAntiSpoofing = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.AntiSpoofingCheck, false);

                // Always false for applications other than the admin client type. For the admin
                // client it is true unless the service type is OnPremises, which includes when
                // ServiceInfo is null.
                var client = this._clientInfo.Application == URLUtils.ApplicationConfig.GetApplicationNameFor(URLUtils.ClientType.Admin) ? this._settings.RegistrationInfo.ServiceInfo?.ServiceType != ServiceType.OnPremises : false;

                // A client-to-server event log sync is requested only with anti-spoofing checking
                // on and the connection up.
                if (client && detectAntiSpoofing && ConnectionUtils.ConnectionStatus == ConnectionStatus.CONNECTED)
                {
                    this._eventAggregator.GetEvent<ManualDataSyncEvent>().Publish(SyncOption.CLIENT_TO_SERVER_EVENTLOGS);
                }
            });
        }

        /// <summary>
        /// Gives each stored peripheral view model a reset result through SetResult(true, true),
        /// then empties the list. Objects that are not PeripheralBase are skipped, and an error on
        /// one item is logged without stopping the rest.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetDataInViewModel()
        {
            logger.Info($"Start reset results of view models");

            foreach (object viewModel in this.PeripheralGroupInfo.ViewModelObjects)
            {
                try
                {
                    PeripheralBase peripheralBase = viewModel as PeripheralBase;

                    if (peripheralBase != null)
                    {
                        peripheralBase.SetResult(true, true);
                        logger.Info($"FACE: Set result");
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }
            }

            this.PeripheralGroupInfo.ViewModelObjects.Clear();
        }

        /// <summary>
        /// Timer callback that clears the group message, stops DialogTimer so the message is
        /// cleared once, and hides the dialog.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnMessageTimerTick(object sender, ElapsedEventArgs e)
        {
            try
            {
                PeripheralGroupMessage = "";
                DialogTimer.Stop();
                EnableDialog = false;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Queues publication of the control and its event on the UI thread and returns at once.
        /// The log prefix is built from the first id data entry.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RaiseEvent(PeripheralBase ctrl, RegisterEventData registerEventInfo)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                string sourceLog = "Source Event " + registerEventInfo.RegisterEventIdData[0].PeripheralType + ": ";

                try
                {
                    // Sending Event for Register
                    this._eventAggregator.GetEvent<ImageEvent>().Publish((ctrl, registerEventInfo));
                    logger.Info(sourceLog + "ImageEvent publish to ImageDebugger");

                    logger.Debug(registerEventInfo);
                }
                catch (Exception ex)
                {
                    logger.Error(sourceLog + ex.Message);
                }
            }));
        }

        /// <summary>
        /// Entry point for a captured register event. The peripheral type comes from the first id
        /// data entry. A false result or an exception gives the capturing control a failed result
        /// through SetResult(false, true).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateRegisterEvent(RegisterEventData registerEventInfo, PeripheralBase ctrl)
        {
            try
            {
                PeripheralType peripheralType = registerEventInfo.RegisterEventIdData[0].PeripheralType;
                logger.Info($"{peripheralType.ToString()}: Update event data started");

                bool success = this.UpdateRegisterEvent(registerEventInfo, peripheralType, ctrl);

                if(!success)
                {
                    logger.Info($"{peripheralType.ToString()}: Event data not updated. Set result");
                    ctrl.SetResult(false, true);
                }
            }
            catch (Exception ex)
            {
                logger.Error("RegisterUserEvent: Event data not updated due to error. Set result");
                ctrl.SetResult(false, true);
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Decides what a capture does based on mode, licence and PeripheralGroupInfo state. It
        /// returns false when the capture was ignored or submission failed, and the caller turns
        /// that into a failed result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool UpdateRegisterEvent(RegisterEventData registerEventInfo, PeripheralType peripheralType, PeripheralBase ctrl)
        {
            string resultInfo = String.Empty;

            bool success = true;

            if (this.PeripheralGroupInfo == null  )
            {
                return false;
            }

            // The first branch covers IDENTIFICATION, BIOMETRIC_OR_ID and NONE modes, plus
            // VERIFICATION either on a free licence or with a Person set. Only non-free
            // VERIFICATION without a Person reaches the two-step branch below.
            if (this.PeripheralGroupInfo.PeripheralConfiguration.Mode == PeripheralConfigMode.IDENTIFICATION ||
                this.PeripheralGroupInfo.PeripheralConfiguration.Mode == PeripheralConfigMode.BIOMETRIC_OR_ID ||
                this.PeripheralGroupInfo.PeripheralConfiguration.Mode == PeripheralConfigMode.NONE ||
                (!this._licensingService.IsFree() && this.PeripheralGroupInfo.PeripheralConfiguration.Mode == PeripheralConfigMode.VERIFICATION && this._settings.RegistrationInfo.DeviceInfo.Person != null) ||
                (this._licensingService.IsFree() && this.PeripheralGroupInfo.PeripheralConfiguration.Mode == PeripheralConfigMode.VERIFICATION))
            {
                // Without pending verification a single capture is submitted. IsDataReady works as
                // a guard: it is set before DoRegisterEvent, and while it stays true later
                // captures are ignored. This method never clears it.
                if (this.PeripheralGroupInfo.NeedVerification == false)
                {
                    if (this.PeripheralGroupInfo.IsDataReady == false)
                    {
                        logger.Info($"{peripheralType.ToString()}:Register Event process started");
                        this.PeripheralGroupInfo.IsDataReady = true;

                        // Earlier results are dropped, and their view models get a reset result,
                        // so Results holds only this event.
                        if (this.PeripheralGroupInfo.Results.Count != 0)
                        {
                            this.ResetDataInViewModel();
                            this.PeripheralGroupInfo.Results.Clear();
                        }

                        this.PeripheralGroupInfo.Results.Add(registerEventInfo);
                        this.PeripheralGroupInfo.ViewModelObjects.Add(ctrl);
                        success = this.DoRegisterEvent(ctrl);
                    }
                    else
                    {
                        logger.Info($"{peripheralType.ToString()}:Register Event process ignored. Event register in progress.");
                        success = false;
                    }
                }
                else
                {
                    // With verification pending, a biometric capture is only logged and success
                    // stays true, so the caller sets no failed result.
                    if (peripheralType == PeripheralType.FINGER ||
                        peripheralType == PeripheralType.FACE ||
                        peripheralType == PeripheralType.IRIS)
                    {
                        logger.Info("Biometrics has already given");
                    }
                    else
                    {
                        // Any other capture completes the pending record. Its id data is appended
                        // to Results[0], it becomes the only stored view model, and it is
                        // submitted. The status prompt and timer are stopped, the detection flags
                        // are restored from settings, and NeedVerification is cleared.
                        this.PeripheralGroupInfo.IsDataReady = true;
                        this.PeripheralGroupInfo.Results[0].RegisterEventIdData.AddRange(registerEventInfo.RegisterEventIdData);
                        this.PeripheralGroupInfo.ViewModelObjects.Clear();
                        this.PeripheralGroupInfo.ViewModelObjects.Add(ctrl);
                        success = this.DoRegisterEvent(ctrl);
                        this.CaptureStatusInfo = "";
                        this._timerForPeripheralCaptureStatus.Stop();
                        this._timerForPeripheralCaptureStatus.Elapsed -= this.CaptureStatus_Elapsed;
                        bool autoCaptureWithReference = IsCaptureOnTypingEnabled();
                        this.UpdateCaptureFromKeyboardFalg(autoCaptureWithReference);
                        bool faceConfig = IsDetectFacesEnabled();
                        this.UpdateDetectionFlag(faceConfig);
                        this.PeripheralGroupInfo.NeedVerification = false;
                    }
                }
            }
            else if (this.PeripheralGroupInfo.PeripheralConfiguration.Mode == PeripheralConfigMode.VERIFICATION)
            {
                // Two-step verification: the first capture is stored and waits, and a second
                // capture is merged into it and submitted.
                if (!this.PeripheralGroupInfo.IsDataReady)
                {
                    bool? captureFirst = null;

                    if (this.PeripheralGroupInfo.PeripheralConfiguration.CaptureIdFirst.HasValue)
                    {
                        captureFirst = this.PeripheralGroupInfo.PeripheralConfiguration.CaptureIdFirst.Value;
                    }

                    // A stored first result with id data means this capture is the second step.
                    // Only its first id data entry is appended.
                    if (this.PeripheralGroupInfo.Results.Count != 0 && this.PeripheralGroupInfo.Results[0].RegisterEventIdData.Count != 0)
                    {
                        this.PeripheralGroupInfo.IsDataReady = true;
                        this.PeripheralGroupInfo.Results[0].RegisterEventIdData.Add(registerEventInfo.RegisterEventIdData[0]);
                        this.PeripheralGroupInfo.ViewModelObjects.Add(ctrl);
                        success = this.DoRegisterEvent(ctrl);
                        this.CaptureStatusInfo = String.Empty;
                        this._timerForPeripheralCaptureStatus.Stop();
                        this._timerForPeripheralCaptureStatus.Elapsed -= this.CaptureStatus_Elapsed;

                        // After submission, an id-type capture turns detection on and keyboard
                        // capture off, and any other type does the reverse.
                        switch (peripheralType)
                        {
                            case PeripheralType.BARCODE:
                            case PeripheralType.RFID:
                            case PeripheralType.USER_ID:
                                this.UpdateDetectionFlag(true);
                                this.UpdateCaptureFromKeyboardFalg(false);
                                break;

                            default:
                                this.UpdateDetectionFlag(false);
                                this.UpdateCaptureFromKeyboardFalg(true);
                                break;
                        }
                    }
                    else
                    {
                        this.PeripheralGroupInfo.Results.Add(registerEventInfo);
                        // The status timer handler is attached here and detached in the second
                        // step. 10000 ms gives the user 10 seconds to provide the other capture.
                        this._timerForPeripheralCaptureStatus.Elapsed += this.CaptureStatus_Elapsed;
                        this._timerForPeripheralCaptureStatus.Interval = 10000;
                        this._timerForPeripheralCaptureStatus.Start();

                        // An id capture prompts for biometrics and enables detection. A biometric
                        // capture prompts for the employee code and enables keyboard entry.
                        switch (peripheralType)
                        {
                            case PeripheralType.BARCODE:
                            case PeripheralType.RFID:
                            case PeripheralType.USER_ID:
                                this.CaptureStatusInfo = Resource.WaitingForCaptureBiometrics_Str;
                                this.UpdateDetectionFlag(true);
                                this.UpdateCaptureFromKeyboardFalg(false);
                                break;

                            default:
                                this.CaptureStatusInfo = Resource.EnterEmployeeCode_Str;
                                this.UpdateDetectionFlag(false);
                                this.UpdateCaptureFromKeyboardFalg(true);
                                break;
                        }

                        // The first capture gets a successful result right away, and success stays
                        // true.
                        ctrl.SetResult(true, true);
                    }
                }
                else
                {
                    // Captures that arrive after submission has started are ignored and reported
                    // as false.
                    logger.Info("Update event Id data ignored.Event register in progress.");
                    success = false;
                }
            }

            return success;
        }

        #endregion
    }
}

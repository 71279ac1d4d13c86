#region Using Directives

using Common.UI.EventAggregators;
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnableDetectionOfAllPeripherals()
        {
            foreach (var cam in ReusableCameraCollection)
            {
                if (cam.Peripheral.Keys.Contains(PeripheralType.FACE))
                {
                    if (kC62g2EtWu.PeripheralConfiguration.CaptureIdFirst.HasValue)
                    {
                        bool captureIdFirst = kC62g2EtWu.PeripheralConfiguration.CaptureIdFirst.Value;
                    }

                    cam.EnableDetectFaces = UpdateFaceDetectionConfigOnOff();
                }
                if (cam.Peripheral.Keys.Contains(PeripheralType.BARCODE))
                {
                    if (kC62g2EtWu.PeripheralConfiguration.CaptureIdFirst.HasValue)
                    {
                        bool captureIdFirst = kC62g2EtWu.PeripheralConfiguration.CaptureIdFirst.Value;
                    }

                    cam.EnableDetectBarcode = UpdateAutoCaptureFlagWithReference();
                }
            }
            foreach (var fp in ReusableFingerCollection)
            {
                if (kC62g2EtWu.PeripheralConfiguration.CaptureIdFirst.HasValue)
                {
                    bool captureIdFirst = kC62g2EtWu.PeripheralConfiguration.CaptureIdFirst.Value;
                }

                fp.EnableDetectFingers = UpdateFaceDetectionConfigOnOff();
            }
            foreach (var iris in ReusableIrisCollection)
            {
                if (kC62g2EtWu.PeripheralConfiguration.CaptureIdFirst.HasValue)
                {
                    bool captureIdFirst = kC62g2EtWu.PeripheralConfiguration.CaptureIdFirst.Value;
                }

                iris.EnableDetectIrises = UpdateFaceDetectionConfigOnOff();
            }
            foreach (var ext in ReusableExternalScannerCollection)
            {
                if (kC62g2EtWu.PeripheralConfiguration.CaptureIdFirst.HasValue)
                {
                    bool captureIdFirst = kC62g2EtWu.PeripheralConfiguration.CaptureIdFirst.Value;
                }

                ext.EnableDetectModalities = UpdateFaceDetectionConfigOnOff();
            }
            foreach (var usrId in this.ReusableUserIdScannerCollection)
            {
                if (kC62g2EtWu.PeripheralConfiguration.CaptureIdFirst.HasValue)
                {
                    bool captureIdFirst = kC62g2EtWu.PeripheralConfiguration.CaptureIdFirst.Value;
                }

                usrId.EnableEnter = UpdateAutoCaptureFlagWithReference();
            }
        }

        #endregion

        #region MethodCollectors

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Loaded()
        {
            if (!Cef.IsInitialized.HasValue)
            {
                var settings = new CefSettings
                {
                    CachePath = Path.Combine(URLUtils.ApplicationConfig.GetApplicationDataPath(), "NCheckAdminEmbeddedCache")
                };

                settings.CefCommandLineArgs.Add("autoplay-policy", "no-user-gesture-required");
                // Do not de-elevate the Renderer Process.
                settings.CefCommandLineArgs.Add("do-not-de-elevate", "1");

                if (!Cef.IsInitialized.HasValue)
                {
                    bool isInitialized = true;

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        isInitialized = Cef.Initialize(settings);
                        CefSharpSettings.LegacyJavascriptBindingEnabled = true;
                    });

                    if (!isInitialized)
                    {
                        var resultCode = Cef.GetExitCode();

                        if (resultCode == CefSharp.Enums.ResultCode.NormalExitProcessNotified)
                        {
                            qKJSENc0p7.Error($"Cef.Initialize failed with {resultCode}, another process is already using cache path");
                        }
                        else
                        {
                            qKJSENc0p7.Error($"Cef.Initialize failed with {resultCode}, check the log file for more details.");
                        }
                    }
                }
            }

            WebBrowser = new ChromiumWebBrowser();

            WebBrowser.RequestHandler = new KioskRequestHandler();

            JPRSTtn6u7.GetDeviceProperties += this.GetDevicePropertiesForJS;

            JPRSTtn6u7.GetEventReportData += this.GetEventReportDataForBrowserContent;

            CefSharpSettings.WcfEnabled = true;

            WebBrowser.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;

            WebBrowser.JavascriptObjectRepository.Register("callbackObj", JPRSTtn6u7, false, BindingOptions.DefaultBinder);

            qKJSENc0p7.Info("Subscribing to ServiceResponseEvent");
            lOvSeadm3e.GetEvent<NCheckDataServiceResponseEvent>().Subscribe(this.OnDataServiceResponseReceived, ThreadOption.UIThread);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SizeChanged(Grid grid)
        {
            if (grid == null)
            {
                return;
            }

            if (grid.ActualWidth != double.NaN && grid.ActualHeight != double.NaN)
            {
                mSbSKxo15E = (uint)grid.ActualWidth;
                SImSpmgu5j = (uint)grid.ActualHeight;

                //HandleCornerCases
                if (mSbSKxo15E > 0 && SImSpmgu5j <= 0)
                {
                    SImSpmgu5j = mSbSKxo15E;
                }
                else if (SImSpmgu5j > 0 && mSbSKxo15E <= 0)
                {
                    mSbSKxo15E = SImSpmgu5j;
                }

                LoadApp();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadApp()
        {
            if (S2DSX3ipgG.Count <= 0)
            {
                return;
            }

            var rectanglesArr = S2DSX3ipgG.ToArray();

            RectanglePacker.Pack(rectanglesArr, out var packingResults, PackingHints.FindBest, 1d);

            var idealScale = Math.Sqrt((double)mSbSKxo15E * SImSpmgu5j / packingResults.Area);

            var status = true;

            while (status)
            {
                if (idealScale < 0.05)
                {
                    return;
                }

                try
                {
                    for (int i = 0; i < rectanglesArr.Length; i++)
                    {
                        rectanglesArr[i].Width = (uint)(S2DSX3ipgG[i].Width * idealScale);
                        rectanglesArr[i].Height = (uint)(S2DSX3ipgG[i].Height * idealScale);
                    }

                    RectanglePacker.Pack(rectanglesArr, out packingResults, PackingHints.FindBest, 1d, 1, mSbSKxo15E, SImSpmgu5j);

                    status = false;
                }
                catch (Exception)
                {
                    idealScale *= 0.96;
                }
            }

            ObservableCollection<FrameworkElement> tempControls = new ObservableCollection<FrameworkElement>();

            double ratioWidth = (double)mSbSKxo15E / (packingResults.Width);

            double ratioHeight = (double)SImSpmgu5j / (packingResults.Height);

            for (int i = 0; i < rectanglesArr.Length; i++)
            {
                Controls[i].Width = rectanglesArr[i].Width * ratioWidth;
                Controls[i].Height = rectanglesArr[i].Height * ratioHeight;
                Controls[i].Margin = new Thickness
                (rectanglesArr[i].X * ratioWidth, rectanglesArr[i].Y * ratioHeight, 0, 0);
                Controls[i].HorizontalAlignment = HorizontalAlignment.Left;
                Controls[i].VerticalAlignment = VerticalAlignment.Top;
                tempControls.Add(Controls[i]);
            }

            Controls = tempControls;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdatePeripheralGroup()
        {
            List<Peripheral> peripherals = null;

            if (phwSrArxDa != null && phwSrArxDa.RegistrationInfo != null && phwSrArxDa.RegistrationInfo.DeviceInfo != null &&
                phwSrArxDa.RegistrationInfo.DeviceInfo.Peripherals != null)
            {
                peripherals = phwSrArxDa.RegistrationInfo.DeviceInfo.Peripherals;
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
                    var cam = ReusableCameraCollection.Where(c => c.VID == updatedCam.VID && c.PID == updatedCam.PID && c.IsPeripheralSupported).FirstOrDefault();

                    if (cam != null)
                    {
                        cam.UpdatePeripheral(updatedCam);
                    }
                }

                var allFPs = peripherals.Where(x => x.PeripheralType == PeripheralType.FINGER).ToList();

                foreach (var updatedFp in allFPs)
                {
                    var fp = ReusableFingerCollection.Where(c => c.VID == updatedFp.VID && c.PID == updatedFp.PID && c.IsPeripheralSupported).FirstOrDefault();

                    if (fp != null)
                    {
                        fp.UpdatePeripheral(updatedFp);
                    }
                }

                var allIrisp = peripherals.Where(x => x.PeripheralType == PeripheralType.IRIS).ToList();

                foreach (var updatedIrisp in allIrisp)
                {
                    var iris = ReusableIrisCollection.Where(c => c.VID == updatedIrisp.VID && c.PID == updatedIrisp.PID && c.IsPeripheralSupported).FirstOrDefault();

                    if (iris != null)
                    {
                        iris.UpdatePeripheral(updatedIrisp);
                    }
                }

                var allExternalp = peripherals.Where(x => x.PeripheralType == PeripheralType.External).ToList();

                foreach (var updatedExternalp in allExternalp)
                {
                    var ext = ReusableExternalScannerCollection.Where(c => c.VID == updatedExternalp.VID && c.PID == updatedExternalp.PID && c.IsPeripheralSupported).FirstOrDefault();

                    if (ext != null)
                    {
                        ext.UpdatePeripheral(updatedExternalp);
                    }
                }

                List<FrameworkElement> controls = new List<FrameworkElement>();
                List<FrameworkElement> userIdscanner = new List<FrameworkElement>();

                S2DSX3ipgG.Clear();
                foreach (var ctrl in ReusableCameraCollection)
                {
                    controls.Add(new ReusableCameraUserControl() { DataContext = ctrl });
                    S2DSX3ipgG.Add(new PackingRectangle(0, 0, 32, 24, S2DSX3ipgG.Count));
                }

                foreach (var ctrl in ReusableFingerCollection)
                {
                    controls.Add(new ReusableFingerUserControl() { DataContext = ctrl });
                    S2DSX3ipgG.Add(new PackingRectangle(0, 0, 24, 12, S2DSX3ipgG.Count));
                }

                foreach (var ctrl in ReusableIrisCollection)
                {
                    controls.Add(new ReusableIrisUserControl() { DataContext = ctrl });
                    S2DSX3ipgG.Add(new PackingRectangle(0, 0, 24, 12, S2DSX3ipgG.Count));
                }

                foreach (var ctrl in ReusableExternalScannerCollection)
                {
                    controls.Add(new ReusableExternalPeripheralUserControl() { DataContext = ctrl });
                    S2DSX3ipgG.Add(new PackingRectangle(0, 0, 24, 12, S2DSX3ipgG.Count));
                }

                if (controls.Count > 0)
                {
                    userIdscanner = controls?.Where(c => c is ReusableKeyboardUserControl).ToList();
                    controls.RemoveRange(0, userIdscanner.Count);
                    S2DSX3ipgG.RemoveRange(userIdscanner.Count, S2DSX3ipgG.Count - userIdscanner.Count);
                 }

                Controls = new ObservableCollection<FrameworkElement>(userIdscanner);
                SecondaryControls = new ObservableCollection<FrameworkElement>(controls);

                if (mSbSKxo15E > 0 && SImSpmgu5j > 0)
                {
                    LoadApp();
                }
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Unloaded()
        {
            qKJSENc0p7.Info("Unsubscribing ServiceResponseEvent");
            lOvSeadm3e.GetEvent<NCheckDataServiceResponseEvent>().Unsubscribe(this.OnDataServiceResponseReceived);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsRawLivenessSupportEnabled()
        {
            var result = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.RawLivenessSupport, false);

            if (result)
            {
                var eventFpIdData = this.PeripheralGroupInfo.Results[0].RegisterEventIdData.FirstOrDefault(x => x.PeripheralType == PeripheralType.FINGER);
                var eventFaceIdData = this.PeripheralGroupInfo.Results[0].RegisterEventIdData.FirstOrDefault(x => x.PeripheralType == PeripheralType.FACE);

                result = this.PeripheralGroupInfo.Results != null && this.PeripheralGroupInfo.Results[0].RegisterEventIdData != null &&
                    (eventFpIdData != null || this.phwSrArxDa.RegistrationInfo.DeviceInfo.Person != null) && eventFaceIdData != null &&
                     eventFaceIdData.RawData != null;
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void OnDataServiceResponseReceived(NCheckDataServicePayload payload)
        {
            await Task.Run(() =>
            {
                int sleepTimeComingFromSetting = DeviceSettingsUtils.GetValueAndCovertFor<int>(ServiceSettingKey.RetryInterval, 5);

                if (sleepTimeComingFromSetting <= 0)
                {
                    sleepTimeComingFromSetting = 5;
                }

                System.Threading.Thread.Sleep(sleepTimeComingFromSetting * 1000);

                bool detectAntiSpoofing = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.AntiSpoofingCheck, false);

                var client = this.VLHSN2OEb6.Application == URLUtils.ApplicationConfig.GetApplicationNameFor(URLUtils.ClientType.Admin) ? this.phwSrArxDa.RegistrationInfo.ServiceInfo?.ServiceType != ServiceType.OnPremises : false;

                if (client && detectAntiSpoofing && ConnectionUtils.ConnectionStatus == ConnectionStatus.CONNECTED)
                {
                    this.lOvSeadm3e.GetEvent<ManualDataSyncEvent>().Publish(SyncOption.SyncPendingLogsToCloud);
                }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetDataInViewModel()
        {
            qKJSENc0p7.Info($"Start reset results of view models");

            foreach (object viewModel in this.kC62g2EtWu.ViewModelObjects)
            {
                try
                {
                    PeripheralBase peripheralBase = viewModel as PeripheralBase;

                    if (peripheralBase != null)
                    {
                        peripheralBase.SetResult(forceSet: true, forceReset: true);
                        qKJSENc0p7.Info($"FACE: Set result");
                    }
                }
                catch (Exception ex)
                {
                    qKJSENc0p7.Error(ex);
                }
            }

            this.kC62g2EtWu.ViewModelObjects.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnMessageTimerTick(object sender, ElapsedEventArgs e)
        {
            try
            {
                PeripheralGroupMessage = "";
                hR3SbMPxHG.Stop();
                EgS20XTiU1 = false;
            }
            catch (Exception ex)
            {
                qKJSENc0p7.Error(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RaiseEvent(PeripheralBase ctrl, RegisterEventData registerEventInfo)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                string sourceLog = "Source Event " + registerEventInfo.RegisterEventIdData[0].PeripheralType + ": ";

                try
                {
                    // Sending Event for Register
                    this.lOvSeadm3e.GetEvent<ImageEvent>().Publish((ctrl, registerEventInfo));
                    qKJSENc0p7.Info(sourceLog + "ImageEvent publish to ImageDebugger");

                    qKJSENc0p7.DataToLog(registerEventInfo);
                }
                catch (Exception ex)
                {
                    qKJSENc0p7.Error(sourceLog + ex.Message);
                }
            }));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateRegisterEvent(RegisterEventData registerEventInfo, PeripheralBase ctrl)
        {
            try
            {
                PeripheralType peripheralType = registerEventInfo.RegisterEventIdData[0].PeripheralType;
                qKJSENc0p7.Info($"{peripheralType.ToString()}: Update event data started");

                bool success = this.UpdateRegisterEvent(registerEventInfo, peripheralType, ctrl);

                if(!success)
                {
                    qKJSENc0p7.Info($"{peripheralType.ToString()}: Event data not updated. Set result");
                    ctrl.SetResult(forceSet: false, forceReset: true);
                }
            }
            catch (Exception ex)
            {
                qKJSENc0p7.Error("RegisterUserEvent: Event data not updated due to error. Set result");
                ctrl.SetResult(forceSet: false, forceReset: true);
                qKJSENc0p7.Error(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool UpdateRegisterEvent(RegisterEventData registerEventInfo, PeripheralType peripheralType, PeripheralBase ctrl)
        {
            string resultInfo = String.Empty;

            bool success = true;

            if (this.PeripheralGroupInfo == null  )
            {
                return false;
            }

            if (this.PeripheralGroupInfo.PeripheralConfiguration.Mode == PeripheralConfigMode.Fast ||
                this.PeripheralGroupInfo.PeripheralConfiguration.Mode == PeripheralConfigMode.NonInteractive ||
                this.PeripheralGroupInfo.PeripheralConfiguration.Mode == PeripheralConfigMode.Comparison ||
                (!this.NmuSaHODvp.IsFree() && this.kC62g2EtWu.PeripheralConfiguration.Mode == PeripheralConfigMode.Interactive && this.phwSrArxDa.RegistrationInfo.DeviceInfo.Person != null) ||
                (this.NmuSaHODvp.IsFree() && this.kC62g2EtWu.PeripheralConfiguration.Mode == PeripheralConfigMode.Interactive))
            {
                if (this.PeripheralGroupInfo.NeedVerification == false)
                {
                    if (this.kC62g2EtWu.IsDataReady == false)
                    {
                        qKJSENc0p7.Info($"{peripheralType.ToString()}:Register Event process started");
                        this.kC62g2EtWu.IsDataReady = true;

                        if (this.PeripheralGroupInfo.Results.Count != 0)
                        {
                            this.ResetDataInViewModel();
                            this.PeripheralGroupInfo.Results.Clear();
                        }

                        this.kC62g2EtWu.Results.Add(registerEventInfo);
                        this.kC62g2EtWu.ViewModelObjects.Add(ctrl);
                        success = this.RaiseEvent(ctrl);
                    }
                    else
                    {
                        qKJSENc0p7.Info($"{peripheralType.ToString()}:Register Event process ignored. Event register in progress.");
                        success = false;
                    }
                }
                else
                {
                    if (peripheralType == PeripheralType.FINGER ||
                        peripheralType == PeripheralType.FACE ||
                        peripheralType == PeripheralType.IRIS)
                    {
                        qKJSENc0p7.Info("Biometrics has already given");
                    }
                    else
                    {
                        this.kC62g2EtWu.IsDataReady = true;
                        this.kC62g2EtWu.Results[0].RegisterEventIdData.AddRange(registerEventInfo.RegisterEventIdData);
                        this.kC62g2EtWu.ViewModelObjects.Clear();
                        this.kC62g2EtWu.ViewModelObjects.Add(ctrl);
                        success = this.RaiseEvent(ctrl);
                        this.CaptureStatusInfo = "";
                        this.YQDS3RZbn3.Stop();
                        this.YQDS3RZbn3.Elapsed -= this.OnCaptureTimerTick;
                        bool autoCaptureWithReference = UpdateAutoCaptureFlagWithReference();
                        this.UpdateCaptureFromKeyboardFalg(autoCaptureWithReference);
                        bool faceConfig = UpdateFaceDetectionConfigOnOff();
                        this.UpdateDetectionFlag(faceConfig);
                        this.PeripheralGroupInfo.NeedVerification = false;
                    }
                }
            }
            else if (this.PeripheralGroupInfo.PeripheralConfiguration.Mode == PeripheralConfigMode.Interactive)
            {
                if (!this.kC62g2EtWu.IsDataReady)
                {
                    bool? captureFirst = null;

                    if (this.kC62g2EtWu.PeripheralConfiguration.CaptureIdFirst.HasValue)
                    {
                        captureFirst = this.kC62g2EtWu.PeripheralConfiguration.CaptureIdFirst.Value;
                    }

                    if (this.kC62g2EtWu.Results.Count != 0 && this.kC62g2EtWu.Results[0].RegisterEventIdData.Count != 0)
                    {
                        this.kC62g2EtWu.IsDataReady = true;
                        this.kC62g2EtWu.Results[0].RegisterEventIdData.Add(registerEventInfo.RegisterEventIdData[0]);
                        this.kC62g2EtWu.ViewModelObjects.Add(ctrl);
                        success = this.RaiseEvent(ctrl);
                        this.CaptureStatusInfo = String.Empty;
                        this.YQDS3RZbn3.Stop();
                        this.YQDS3RZbn3.Elapsed -= this.OnCaptureTimerTick;

                        switch (peripheralType)
                        {
                            case PeripheralType.BARCODE:
                            case PeripheralType.BARCODE:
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
                        this.kC62g2EtWu.Results.Add(registerEventInfo);
                        this.YQDS3RZbn3.Elapsed += this.OnCaptureTimerTick;
                        this.YQDS3RZbn3.Interval = 10000;
                        this.YQDS3RZbn3.Start();

                        switch (peripheralType)
                        {
                            case PeripheralType.BARCODE:
                            case PeripheralType.BARCODE:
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

                        ctrl.SetResult(forceSet: true, forceReset: true);
                    }
                }
                else
                {
                    qKJSENc0p7.Info("Update event Id data ignored.Event register in progress.");
                    success = false;
                }
            }

            return success;
        }

        #endregion
    }
}

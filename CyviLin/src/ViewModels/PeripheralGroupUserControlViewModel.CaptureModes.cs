/*
 * Rebuilds a camera view model when its capture settings change, turns encoded image bytes into a
 * WPF bitmap, and holds the predicates that match peripherals to capture modes. The restart runs
 * under the shared _object lock and finds the device again by hardware id. It then swaps the
 * device entry in CaptureDeviceList and the view model in ReusableCameraCollection, and moves the
 * three camera event handlers to the new instance. The mode predicates combine the peripheral
 * type, whether PeripheralCode contains BARCODE_EXT, and IsPeripheralFiltered.
 */
using CefSharp.Wpf;
using Common.UI.ViewModels;
using Common.UI.Views;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Service.Camera;
using CyviLin.ViewModels;
using Newtonsoft.Json;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Timers;
using System.Windows.Media.Imaging;

namespace CyviLin.ViewModels
{
    public partial class PeripheralGroupUserControlViewModel : BindableBase
    {
        /// <summary>
        /// Detaches this instance's handlers from both timers; each timer is null-checked, so an
        /// instance that never created one can still be finalized.
        /// </summary>
        ~PeripheralGroupUserControlViewModel()
        {
            if (DialogTimer != null)
            {
                DialogTimer.Elapsed -= OnMessageTimerTick;
            }

            if (reCaptureTimer != null)
            {
                reCaptureTimer.Elapsed -= CheckPinChangeAfterCheckinDataClearing_Elapsed;
            }
        }

        #region Private methods
        private void OnCaptureSettingsChanged(ReusableCameraUserControlViewModel camera)
        {
            logger.Info($"Restart camera on capture settings changed");
            lock (_object)
            {
                try
                {
                    // A camera that is no longer in the collection is left alone, so a stale
                    // settings event cannot create a second view model.
                    if (!ReusableCameraCollection.Contains(camera))
                    {
                        logger.Error($"Can not find reusable camera view model");
                        return;
                    }

                    // The hardware id is read before teardown because it is the only key used to
                    // find the device again after the source refresh.
                    var hardwareId = ((ICaptureDevice)camera.CurrentCamera).HardwareId;

                    // These values are carried over to the replacement view model, since the old
                    // one is discarded.
                    var peripheral = camera.Peripheral;
                    var enableCameraCapture = camera.EnableCameraCapture;
                    var enableBarcodeCapture = camera.EnableBarcodeCapture;

                    var cameraService = ContainerLocator.Container.Resolve<ICameraService>();
                    cameraService.RefreshSources();

                    var source = cameraService.GetSources().Where(a => ((ICaptureDevice)a).HardwareId == hardwareId).FirstOrDefault();
                    // An unplugged device ends the method before any teardown, so the old camera
                    // keeps running and stays in both collections.
                    if (source == null)
                    {
                        logger.Error($"Can not find camera device. May be it is unpluged.");
                        return;
                    }

                    var deviceBack = CaptureDeviceList.Where(a => a.HardwareId == hardwareId).FirstOrDefault();
                    CaptureDeviceList.Remove(deviceBack);

                    // Handlers are removed before stopping, so the discarded view model can no
                    // longer raise captures into this view model.
                    camera.OnImageCapturedEvent -= OnCameraImageCaptured;
                    camera.OnBarcodeCapturedEvent -= OnCameraBarcodeCaptured;
                    camera.OnCaptureSettingsChangedEvent -= OnCaptureSettingsChanged;

                    camera.StopCapturing();
                    ReusableCameraCollection.Remove(camera);
                    // The freshly enumerated source takes the old device entry's place, so the
                    // lookup by hardware id below returns this new object.
                    CaptureDeviceList.Add((ICaptureDevice)source);

                    var newCamera = new ReusableCameraUserControlViewModel(regionManager, _eventAggregator, true);

                    // Manual capture and the multi-face setting are set only under a free license;
                    // otherwise the constructor's defaults stand.
                    if (_licensingService.IsFree())
                    {
                        newCamera.AllowManualCapture = true;
                        newCamera.IsMultiFaceEnabled = _settings.IsMultifaceEnabled;
                    }

                    newCamera.EnableCameraCapture = enableCameraCapture;
                    newCamera.EnableBarcodeCapture = enableBarcodeCapture;

                    // Detection flags come from current settings, not from the old camera.
                    newCamera.EnableDetectFaces = IsDetectFacesEnabled();
                    newCamera.EnableDetectBarcode = IsCaptureOnTypingEnabled();

                    newCamera.OnImageCapturedEvent += OnCameraImageCaptured;
                    newCamera.OnBarcodeCapturedEvent += OnCameraBarcodeCaptured;
                    newCamera.OnCaptureSettingsChangedEvent += OnCaptureSettingsChanged;

                    newCamera.CurrentCamera = (IFrameSource)CaptureDeviceList.Where(a => a.HardwareId == hardwareId).FirstOrDefault();

                    newCamera.Peripheral = peripheral;

                    newCamera.StartCapturing();
                    ReusableCameraCollection.Add(newCamera);
                }
                catch(Exception ex)
                {
                    // Exceptions are logged and swallowed; any steps already done before the throw
                    // stay in effect.
                    logger.Error(ex);
                }
            }
            logger.Info($"End restart camera on capture settings changed");
        }

        /// <summary>
        /// GDI+ decodes the bytes, re-encodes them as BMP into a second stream, and that stream
        /// becomes the BitmapImage source; the input must be in a format Image.FromStream can read.
        /// </summary>
        private BitmapImage ConvertWsqToBmp(byte[] data)
        {
            try
            {
                MemoryStream ms = new MemoryStream();
                ms.Write(data, 0, data.Length);
                // The stream is rewound because Write leaves the position at the end, where
                // FromStream would read nothing.
                ms.Position = 0;
                Image bmpImage = Image.FromStream(ms);

                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                // This stream is not disposed here, because it is the bitmap's StreamSource.
                MemoryStream memoryStream = new MemoryStream();
                bmpImage.Save(memoryStream, ImageFormat.Bmp);
                bmpImage.Dispose();
                ms.Dispose();
                // The stream is rewound so EndInit reads the BMP from its first byte.
                memoryStream.Seek(0, SeekOrigin.Begin);
                bitmap.StreamSource = memoryStream;
                bitmap.EndInit();

                return bitmap;
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        static PeripheralGroupUserControlViewModel()
        {
            // Runs once per type and gives every instance the same logger.
            logger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }

        #region Camera
        /// <summary>
        /// Matches FACE peripherals, and BARCODE peripherals whose code contains BARCODE_EXT,
        /// unless they are filtered.
        /// </summary>
        private bool CameraCapturingIdMode(Peripheral a) => !IsPeripheralFiltered(a) && ((a.PeripheralType == PeripheralType.FACE) || (a.PeripheralType == PeripheralType.BARCODE && a.PeripheralCode.Contains("BARCODE_EXT")));

        /// <summary>
        /// Matches IRIS peripherals that are not filtered.
        /// </summary>
        private bool CameraCapturingFaceMode(Peripheral a) => !IsPeripheralFiltered(a) && (a.PeripheralType == PeripheralType.IRIS);

        private bool CameraCapturingCaptureMode(Peripheral a) => (a.PeripheralType == PeripheralType.FINGER) && !IsPeripheralFiltered(a);

        private bool CameraScanningBarcodeMode(Peripheral a) => (a.PeripheralType == PeripheralType.FACE) && !IsPeripheralFiltered(a);
        private bool CameraNotScanningBarcodeMode(Peripheral a) => IsPeripheralFiltered(a);
        #endregion

        #region Fp
        /// <summary>
        /// BARCODE peripherals count here only without BARCODE_EXT, which is the opposite of the
        /// check in ExernalScanningQr.
        /// </summary>
        private bool FpCapturingMode(Peripheral a) => (a.PeripheralType == PeripheralType.FINGER || a.PeripheralType == PeripheralType.FINGER || (a.PeripheralType == PeripheralType.BARCODE && !a.PeripheralCode.Contains("BARCODE_EXT"))) && !IsPeripheralFiltered(a);

        /// <summary>
        /// True when no finger view model is bound to this peripheral yet.
        /// </summary>
        private bool FpNotAdded(Peripheral selected)
        {
            return !ReusableFingerCollection.Any(a => a.Peripheral == selected);
        }

        /// <summary>
        /// A change in the device list runs the same restart path as a peripheral update.
        /// </summary>
        private void FFcontrollerDeviceListHasChanged()
        {
            StartPeripheralsOnPeripheralUpdate();
        }

        private bool FpControllerCapturingMode(Peripheral a) => (a.PeripheralType == PeripheralType.FINGER) && !IsPeripheralFiltered(a);
        #endregion

        #region Iris
        private bool IrisCapturingMode(Peripheral a) => (a.PeripheralType == PeripheralType.IRIS) && !IsPeripheralFiltered(a);

        private bool IrisNotCapturingMode(Peripheral a) => IsPeripheralFiltered(a);

        private bool IrisNotAdded(Peripheral selected)
        {
            return !ReusableIrisCollection.Any(a => a.Peripheral == selected);
        }

        #endregion

        #region External scanners
        private bool ExernalScanningQr(Peripheral selected)
        {
            return selected.PeripheralType == PeripheralType.BARCODE && selected.PeripheralCode.Contains("BARCODE_EXT") && !IsPeripheralFiltered(selected);
        }
        #endregion

        /// <summary>
        /// True when no external scanner view model is bound to this peripheral yet.
        /// </summary>
        private bool ExternalScannerNotAdded(Peripheral selected)
        {
            return !ReusableExternalScannerCollection.Any(a => a.Peripheral == selected);
        }
    }
}

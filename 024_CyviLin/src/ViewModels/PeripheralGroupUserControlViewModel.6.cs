using Common.UI.Domain;
using Common.UI.ViewModels;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Service.Camera;
using NCheck.Core.Service.FP;
using NCheck.Core.Service.Iris;
using NCheck.Core.Util;
using NCheck.Core.Util.URLUtils;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyviLin.ViewModels
{
    /// <summary>
    /// Configured peripheral group user control view model
    /// </summary>
    public partial class PeripheralGroupUserControlViewModel : BindableBase
    {
        /// <summary>
        /// add keyboard component if input device detail existed
        /// </summary>
        private void AddUserIdPeripheral()
        {
            // get added keyboard peripheral list
            var addedKeyboardPeripherals = PeripheralGroupInfo.PeripheralList.Where(x => x.PeripheralCategory == PeripheralCategory.INPUT_DEVICE).ToList();

            // if keyboard is no longer existed then remove keyboard user control
            if (addedKeyboardPeripherals.Count < 1)
            {
                // stop and remove keyboard control from collection that now being disabled in the peripheral details service
                foreach (var reusableUserIdScannerUserControlViewModel in ReusableUserIdScannerCollection.ToList())
                {
                    reusableUserIdScannerUserControlViewModel.OnUserIdSubmitEvent -= OnUserIdSubmitEvent;
                    reusableUserIdScannerUserControlViewModel.StopCapturing();
                    ReusableUserIdScannerCollection.Remove(reusableUserIdScannerUserControlViewModel);
                }
                ReusableUserIdScannerCollection.Clear();
            }
            else
            {
                if (ReusableUserIdScannerCollection.Count == 0)
                {
                    // init values
                    string codeString = Resource.Code_Str;

                    ReusableKeyboardUserControlViewModel reusableKeyboardUserControlViewModel = new ReusableKeyboardUserControlViewModel(SFeSkwL27q, lOvSeadm3e)
                    {
                        CodeString = codeString
                    };
                    reusableKeyboardUserControlViewModel.OnUserIdSubmitEvent += OnUserIdSubmitEvent;
                    // need to disable Enter key depending on the Client type if we get Code from scanner. 
                    if (String.Compare(VLHSN2OEb6.Application, ApplicationConfig.GetApplicationNameFor(ClientType.EXTERNAL_CLIENT)) == 0)
                    {
                        if (DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.DISABLE_USER_ID, false))
                        {
                            reusableKeyboardUserControlViewModel.EnableEnter = false; // No Enter
                        }
                        else
                        {
                            reusableKeyboardUserControlViewModel.EnableEnter = IsIdCaptureFirst();
                        }
                    }
                    else
                    {
                        reusableKeyboardUserControlViewModel.EnableEnter = IsIdCaptureFirst();
                    }
                    reusableKeyboardUserControlViewModel.Peripherals = new List<Peripheral>();

                    // prepare for multiple scanners mapped to same label element
                    foreach (var scannerInfo in addedKeyboardPeripherals)
                    {
                        reusableKeyboardUserControlViewModel.Peripherals.Add(scannerInfo);
                    }
                    reusableKeyboardUserControlViewModel.StartWndProcHandler();
                    // only need to add one element that would be shared by all keyboard peripherals even multiple scanners
                    ReusableUserIdScannerCollection.Add(reusableKeyboardUserControlViewModel);
                }
                else
                {
                    ReusableUserIdScannerCollection[0].Peripherals.Clear();
                    foreach (var scannerInfo in addedKeyboardPeripherals)
                    {
                        ReusableUserIdScannerCollection[0].Peripherals.Add(scannerInfo);
                    }
                }
                ReusableUserIdScannerCollection[0].StartSerialScanning();
            }
        }

        /// <summary>
        /// cheking is marked peripheral as an external device
        /// </summary>
        /// <returns>Is this an external device</returns>
        private bool IsMarkedAsExternalDevice(Peripheral peripheral)
        {
            return ExternalCaptureDeviceList != null &&
                    ExternalCaptureDeviceList.Any(externalCaptureDeviceWrapper => externalCaptureDeviceWrapper.PeripheralCode == peripheral.PeripheralCode);
        }

        /// <summary>
        /// Add the iris that did not exist in the previous tob
        /// </summary>
        private void AddIris()
        {
            // get the iris they're not yet exist in the overview
            var addedIrisList = PeripheralGroupInfo.PeripheralList.Where(x => x.PeripheralCategory == PeripheralCategory.IRIS_CAPTURE).ToList().Where(IsNewIrisPeripheral).ToList();
            foreach (var addedIris in addedIrisList)
            {
                //add the added iris here
                ReusableIrisUserControlViewModel reusableIrisUserControlViewModel = new ReusableIrisUserControlViewModel(SFeSkwL27q, lOvSeadm3e);
                reusableIrisUserControlViewModel.OnImageCapturedEvent += OnImageCapturedEventForIris;
                reusableIrisUserControlViewModel.Peripheral = addedIris;
                // init values
                if (String.Compare(VLHSN2OEb6.Application, ApplicationConfig.GetApplicationNameFor(ClientType.EXTERNAL_CLIENT)) == 0)
                {
                    if (DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.DISABLE_USER_ID, false))
                    {
                        reusableIrisUserControlViewModel.EnableDetectIrises = false;
                    }
                    else
                    {
                        reusableIrisUserControlViewModel.EnableDetectIrises = IsCaptureModalityFirst();
                    }
                }
                else
                {
                    reusableIrisUserControlViewModel.EnableDetectIrises = IsCaptureModalityFirst();
                }

                reusableIrisUserControlViewModel.CurrentIris = (IIrisScanner)CaptureDeviceList.Where(x => x.PeripheralCode == addedIris.PeripheralCode).FirstOrDefault();
                reusableIrisUserControlViewModel.StartCapturing();
                ReusableIrisCollection.Add(reusableIrisUserControlViewModel);
            }
        }

        /// <summary>
        /// Add the external that did not exist in the previous tob
        /// </summary>
        private void AddExternal()
        {
            // get the external they're not yet exist in the overview
            var addedExternalPeripherals = PeripheralGroupInfo.PeripheralList.Where(x => x.PeripheralCategory == PeripheralCategory.BIO_EXTERNAL ||
                                                                                                IsMarkedAsExternalDevice(x)).ToList().Where(IsNewExternalPeripheral).ToList();
            foreach (var addedExternal in addedExternalPeripherals)
            {
                //add the added external here
                ReusableExternalPeripheralUserControlViewModel reusableExternalPeripheralUserControlViewModel = new ReusableExternalPeripheralUserControlViewModel(SFeSkwL27q, lOvSeadm3e);
                reusableExternalPeripheralUserControlViewModel.OnImageCapturedEvent += OnImageCapturedEventForExternal;
                reusableExternalPeripheralUserControlViewModel.Peripheral = addedExternal;
                // init values
                if (String.Compare(VLHSN2OEb6.Application, ApplicationConfig.GetApplicationNameFor(ClientType.EXTERNAL_CLIENT)) == 0)
                {
                    if (DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.DISABLE_USER_ID, false))
                    {
                        reusableExternalPeripheralUserControlViewModel.EnableDetectModalities = false;
                    }
                    else
                    {
                        reusableExternalPeripheralUserControlViewModel.EnableDetectModalities = IsCaptureModalityFirst();
                    }
                }
                else
                {
                    reusableExternalPeripheralUserControlViewModel.EnableDetectModalities = IsCaptureModalityFirst();
                }
                reusableExternalPeripheralUserControlViewModel.CurrentScanner = ExternalCaptureDeviceList.Where(x => x.PeripheralCode == addedExternal.PeripheralCode).FirstOrDefault();
                reusableExternalPeripheralUserControlViewModel.StartCapturing();
                ReusableExternalScannerCollection.Add(reusableExternalPeripheralUserControlViewModel);
            }
        }

        /// <summary>
        /// Add the fingers that did not exist in the previous tob
        /// </summary>
        private void AddFinger()
        {
            // get the fingers they're not yet exist in the overview
            var addedFpList = PeripheralGroupInfo.PeripheralList.Where(x => x.PeripheralCategory == PeripheralCategory.FP_CAPTURE).ToList().Where(IsNewFpPeripheral).ToList();
            foreach (var addedFp in addedFpList)
            {
                //add the added fp here
                ReusableFingerUserControlViewModel reusableFingerUserControlViewModel = new ReusableFingerUserControlViewModel(SFeSkwL27q, lOvSeadm3e);
                reusableFingerUserControlViewModel.OnImageCapturedEvent += OnImageCapturedEventForFp;
                reusableFingerUserControlViewModel.Peripheral = addedFp;
                // init values
                if (String.Compare(VLHSN2OEb6.Application, ApplicationConfig.GetApplicationNameFor(ClientType.EXTERNAL_CLIENT)) == 0)
                {
                    if (DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.DISABLE_USER_ID, false))
                    {
                        reusableFingerUserControlViewModel.EnableDetectFingers = false;
                    }
                    else
                    {
                        reusableFingerUserControlViewModel.EnableDetectFingers = IsCaptureModalityFirst();
                    }
                }
                else
                {
                    reusableFingerUserControlViewModel.EnableDetectFingers = IsCaptureModalityFirst();
                }
                reusableFingerUserControlViewModel.CurrentFinger = (IFpScanner)CaptureDeviceList.Where(x => x.PeripheralCode == addedFp.PeripheralCode).FirstOrDefault();
                reusableFingerUserControlViewModel.StartCapturing();
                ReusableFingerCollection.Add(reusableFingerUserControlViewModel);
            }
            FpScannerCount = ReusableFingerCollection.Count(); //Track number of fingerprint scanner available
        }

        /// <summary>
        /// add new capture camera
        /// </summary>
        private void AddNewCameraList()
        {
            qKJSENc0p7.Info($"Start cameras on peripheral update");
            var manualCaptureStartType = DeviceSettingsUtils.GetValueAndCovertFor<ManualCaptureStartTypes>(ServiceSettingKey.MANUAL_CAPTURE_START_TYPE, ManualCaptureStartTypes.AUTOMATIC);

            lock (_object)
            {
                // check added cameras
                var addedCameras = PeripheralGroupInfo.PeripheralList.Where(x => x.PeripheralCategory == PeripheralCategory.CAMERA).ToList();
                var addedBarcodeFromGenericScanners = PeripheralGroupInfo.PeripheralList.Where(x => x.PeripheralCategory == PeripheralCategory.INPUT_DEVICE).ToList();

                // start cameras if they're new
                foreach (var updatedCamera in addedCameras)
                {
                    bool isNewCamera = false;
                    foreach (var reusableFaceCaptureCamera in ReusableCameraCollection)
                    {
                        Peripheral peripheral = null;
                        reusableFaceCaptureCamera.Peripheral.TryGetValue(PeripheralType.FACE, out peripheral);
                        if (peripheral != null && peripheral.PeripheralCode == updatedCamera.PeripheralCode)
                        {
                            isNewCamera = true;
                            break;
                        }
                    }

                    if (!isNewCamera)
                    {
                        foreach (var reusableBarcodeCaptureCamera in ReusableCameraCollection)
                        {
                            Peripheral peripheral = null;
                            reusableBarcodeCaptureCamera.Peripheral.TryGetValue(PeripheralType.BARCODE, out peripheral);
                            if (peripheral != null && (peripheral.PeripheralCode == ($"{updatedCamera.PeripheralCode}BARCODE_EXT")))
                            {
                                isNewCamera = true;
                                if (NmuSaHODvp.IsFree())
                                {
                                    if (manualCaptureStartType == ManualCaptureStartTypes.MANUAL)
                                    {
                                        reusableBarcodeCaptureCamera.AllowManualCapture = true;
                                    }
                                    else
                                    {
                                        reusableBarcodeCaptureCamera.AllowManualCapture = false;
                                    }
                                    reusableBarcodeCaptureCamera.IsMultiFaceEnabled = phwSrArxDa.IsMultifaceEnabled;
                                }
                                reusableBarcodeCaptureCamera.EnableCameraCapture = true;
                                // init values
                                if (String.Compare(VLHSN2OEb6.Application, ApplicationConfig.GetApplicationNameFor(ClientType.EXTERNAL_CLIENT)) == 0)
                                {
                                    if (DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.DISABLE_USER_ID, false))
                                    {
                                        reusableBarcodeCaptureCamera.EnableDetectFaces = false;
                                    }
                                    else
                                    {
                                        reusableBarcodeCaptureCamera.EnableDetectFaces = IsCaptureModalityFirst();
                                    }
                                }
                                else
                                {
                                    reusableBarcodeCaptureCamera.EnableDetectFaces = IsCaptureModalityFirst();
                                }
                                reusableBarcodeCaptureCamera.Peripheral.Add(PeripheralType.FACE, updatedCamera);
                                break;
                            }
                        }
                    }

                    if (!isNewCamera)
                    {
                        //add the added camera here
                        ReusableCameraUserControlViewModel reusableCameraUserControlViewModel = new ReusableCameraUserControlViewModel(SFeSkwL27q, lOvSeadm3e, true);
                        if (NmuSaHODvp.IsFree())
                        {
                            if (manualCaptureStartType == ManualCaptureStartTypes.MANUAL)
                            {
                                reusableCameraUserControlViewModel.AllowManualCapture = true;
                            }
                            else
                            {
                                reusableCameraUserControlViewModel.AllowManualCapture = false;
                            }
                            reusableCameraUserControlViewModel.IsMultiFaceEnabled = phwSrArxDa.IsMultifaceEnabled;
                        }
                        reusableCameraUserControlViewModel.EnableCameraCapture = true;

                        // init values
                        if (String.Compare(VLHSN2OEb6.Application, ApplicationConfig.GetApplicationNameFor(ClientType.EXTERNAL_CLIENT)) == 0)
                        {
                            if (DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.DISABLE_USER_ID, false))
                            {
                                reusableCameraUserControlViewModel.EnableDetectFaces = false;
                            }
                            else
                            {
                                reusableCameraUserControlViewModel.EnableDetectFaces = IsCaptureModalityFirst();
                            }
                        }
                        else
                        {
                            reusableCameraUserControlViewModel.EnableDetectFaces = IsCaptureModalityFirst();
                        }
                        reusableCameraUserControlViewModel.OnImageCapturedEvent += OnImageCapturedEventForCamera; // include barcode when detect it from camera
                        reusableCameraUserControlViewModel.OnBarcodeCapturedEvent += OnBarcodeCapturedEventForCameraModality;
                        reusableCameraUserControlViewModel.OnCaptureSettingsChangedEvent += OnCaptureSettingsChanged;
                        reusableCameraUserControlViewModel.CurrentCamera = (IFrameSource)CaptureDeviceList.Where(x => x.PeripheralCode == updatedCamera.PeripheralCode).FirstOrDefault();

                        reusableCameraUserControlViewModel.Peripheral.Add(PeripheralType.FACE, updatedCamera);
                        reusableCameraUserControlViewModel.StartCapturing();
                        ReusableCameraCollection.Add(reusableCameraUserControlViewModel);
                    }
                }

                // start barcode related camera
                foreach (var updatedRelatedBarcode in addedBarcodeFromGenericScanners)
                {
                    bool isNewBarcode = false;
                    foreach (var reusableFaceCaptureCamera in ReusableCameraCollection)
                    {
                        Peripheral peripheral = null;
                        reusableFaceCaptureCamera.Peripheral.TryGetValue(PeripheralType.BARCODE, out peripheral);
                        if (peripheral != null && peripheral.PeripheralCode == updatedRelatedBarcode.PeripheralCode)
                        {
                            isNewBarcode = true;
                            break;
                        }
                    }

                    if (!isNewBarcode)
                    {
                        foreach (var reusableBarcodeCaptureCamera in ReusableCameraCollection)
                        {
                            Peripheral peripheral = null;
                            reusableBarcodeCaptureCamera.Peripheral.TryGetValue(PeripheralType.FACE, out peripheral);
                            if (peripheral != null && (peripheral.PeripheralCode + "BARCODE_EXT" == updatedRelatedBarcode.PeripheralCode))
                            {
                                isNewBarcode = true;
                                reusableBarcodeCaptureCamera.EnableBarcodeCapture = true;
                                // init values
                                if (String.Compare(VLHSN2OEb6.Application, ApplicationConfig.GetApplicationNameFor(ClientType.EXTERNAL_CLIENT)) == 0)
                                {
                                    if (DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.DISABLE_USER_ID, false))
                                    {
                                        reusableBarcodeCaptureCamera.EnableDetectBarcode = false;
                                    }
                                    else
                                    {
                                        reusableBarcodeCaptureCamera.EnableDetectBarcode = IsIdCaptureFirst();
                                    }
                                }
                                else
                                {
                                    reusableBarcodeCaptureCamera.EnableDetectBarcode = IsIdCaptureFirst();
                                }
                                reusableBarcodeCaptureCamera.Peripheral.Add(PeripheralType.BARCODE, updatedRelatedBarcode);
                                break;
                            }
                        }
                    }

                    if (!isNewBarcode)
                    {
                        //add the added camera here
                        ReusableCameraUserControlViewModel reusableCameraUserControlViewModel = new ReusableCameraUserControlViewModel(SFeSkwL27q, lOvSeadm3e, true);

                        reusableCameraUserControlViewModel.EnableBarcodeCapture = true;

                        // init values
                        if (String.Compare(VLHSN2OEb6.Application, ApplicationConfig.GetApplicationNameFor(ClientType.EXTERNAL_CLIENT)) == 0)
                        {
                            if (DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.DISABLE_USER_ID, false))
                            {
                                reusableCameraUserControlViewModel.EnableDetectBarcode = false;
                            }
                            else
                            {
                                reusableCameraUserControlViewModel.EnableDetectBarcode = IsIdCaptureFirst();
                            }
                        }
                        else
                        {
                            reusableCameraUserControlViewModel.EnableDetectBarcode = IsIdCaptureFirst();
                        }

                        reusableCameraUserControlViewModel.OnImageCapturedEvent += OnImageCapturedEventForCamera; // include barcode when detect it from camera
                        reusableCameraUserControlViewModel.OnBarcodeCapturedEvent += OnBarcodeCapturedEventForCameraModality;
                        reusableCameraUserControlViewModel.OnCaptureSettingsChangedEvent += OnCaptureSettingsChanged;
                        reusableCameraUserControlViewModel.CurrentCamera = (IFrameSource)CaptureDeviceList.Where(x => x.PeripheralCode == updatedRelatedBarcode.PeripheralCode).FirstOrDefault();

                        reusableCameraUserControlViewModel.Peripheral.Add(PeripheralType.BARCODE, updatedRelatedBarcode);
                        reusableCameraUserControlViewModel.StartCapturing();
                        ReusableCameraCollection.Add(reusableCameraUserControlViewModel);
                    }
                }
            }
            qKJSENc0p7.Info($"End start cameras on peripheral update");
        }


        private LivenessMode GetLivenessFromString(string livenessString)
        {
            LivenessMode livenessMode = LivenessMode.None;
            if (string.Equals(livenessString, "ACTIVE", StringComparison.OrdinalIgnoreCase)) livenessMode = LivenessMode.Active;
            if (string.Equals(livenessString, "PASSIVE", StringComparison.OrdinalIgnoreCase)) livenessMode = LivenessMode.Passive;
            if (string.Equals(livenessString, "PASSIVE_AND_ACTIVE", StringComparison.OrdinalIgnoreCase)) livenessMode = LivenessMode.PassiveAndActive;
            if (string.Equals(livenessString, "SIMPLE", StringComparison.OrdinalIgnoreCase)) livenessMode = LivenessMode.Simple;
            if (string.Equals(livenessString, "CUSTOM", StringComparison.OrdinalIgnoreCase)) livenessMode = LivenessMode.Custom;
            return livenessMode;
        }
    }
}

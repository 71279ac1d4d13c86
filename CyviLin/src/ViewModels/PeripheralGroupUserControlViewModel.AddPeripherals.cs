/*
 * Brings the reusable capture view models of this partial class in line with the peripherals
 * listed in PeripheralGroupInfo.PeripheralList. Keyboard-style peripherals (user id, RFID, and
 * barcodes not ending in "BARCODE_EXT") share one view model. Iris, external and finger
 * peripherals each get their own view model, but only when their filter predicate reports them as
 * not yet added. Face cameras and camera-based barcode entries are paired by the "BARCODE_EXT"
 * suffix, so a matching pair ends up in one camera view model. Each new view model is subscribed
 * to its capture event, gets its detection flag from the same client-type and DISABLE_USER_ID
 * rule, is bound to a capture device and is started before it is added to its collection.
 */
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
            var addedKeyboardPeripherals = PeripheralGroupInfo.PeripheralList.Where(x => x.PeripheralType == PeripheralType.USER_ID || x.PeripheralType == PeripheralType.RFID || (x.PeripheralType == PeripheralType.BARCODE && !x.PeripheralCode.EndsWith("BARCODE_EXT"))).ToList();

            // if keyboard is no longer existed then remove keyboard user control
            if (addedKeyboardPeripherals.Count < 1)
            {
                // stop and remove keyboard control from collection that now being disabled in the peripheral details service
                foreach (var reusableUserIdScannerUserControlViewModel in ReusableUserIdScannerCollection.ToList())
                {
                    // Unsubscribe before stopping and removing, so a view model that is being
                    // discarded can no longer call OnUserIdSubmit.
                    reusableUserIdScannerUserControlViewModel.OnUserIdSubmitEvent -= OnUserIdSubmit;
                    // Stops capture on the view model before it leaves the collection; the loop
                    // runs over a ToList copy, so removing items while iterating does not
                    // invalidate the enumeration.
                    reusableUserIdScannerUserControlViewModel.StopCapturing();
                    ReusableUserIdScannerCollection.Remove(reusableUserIdScannerUserControlViewModel);
                }
                ReusableUserIdScannerCollection.Clear();
            }
            else
            {
                // When no keyboard view model exists, one is built. Otherwise the existing one at
                // index 0 is reused and only its peripheral list is replaced, so repeated updates
                // never create a second keyboard handler.
                if (ReusableUserIdScannerCollection.Count == 0)
                {
                    // init values
                    string codeString = Resource.Code_Str;

                    // The view model gets the region manager and event aggregator shared by this
                    // class, and its CodeString comes from the Code_Str resource.
                    ReusableKeyboardUserControlViewModel reusableKeyboardUserControlViewModel = new ReusableKeyboardUserControlViewModel(regionManager, _eventAggregator)
                    {
                        CodeString = codeString
                    };
                    // The handler is attached before any capture starts, so the first submitted id
                    // already reaches OnUserIdSubmit.
                    reusableKeyboardUserControlViewModel.OnUserIdSubmitEvent += OnUserIdSubmit;
                    // need to disable Enter key depending on the Client type if we get Code from scanner. 
                    if (String.Compare(_clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.EXTERNAL_CLIENT)) == 0)
                    {
                        // For the external client, a true DISABLE_USER_ID setting (default false)
                        // forces Enter off. Otherwise Enter follows IsCaptureOnTypingEnabled,
                        // which is the same rule the non-external branch uses. String.Compare
                        // above is a case-sensitive, culture-aware comparison, and it returns 0
                        // only on an exact name match.
                        if (DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.DISABLE_USER_ID, false))
                        {
                            // With Enter disabled, typed or scanned codes are not submitted by the
                            // Enter key on this view model.
                            reusableKeyboardUserControlViewModel.EnableEnter = false; // No Enter
                        }
                        else
                        {
                            // With the disable setting off, the external client behaves like every
                            // other client type.
                            reusableKeyboardUserControlViewModel.EnableEnter = IsCaptureOnTypingEnabled();
                        }
                    }
                    else
                    {
                        // Any application name other than the external client name uses only the
                        // capture-on-typing setting.
                        reusableKeyboardUserControlViewModel.EnableEnter = IsCaptureOnTypingEnabled();
                    }
                    // A fresh list is assigned so that the loop below fills an empty collection.
                    reusableKeyboardUserControlViewModel.Peripherals = new List<Peripheral>();

                    // prepare for multiple scanners mapped to same label element
                    foreach (var scannerInfo in addedKeyboardPeripherals)
                    {
                        // Every matching peripheral is attached to this single view model. For
                        // example, a USER_ID keyboard plus two RFID readers give three entries in
                        // Peripherals, all served by the one control.
                        reusableKeyboardUserControlViewModel.Peripherals.Add(scannerInfo);
                    }
                    // The window-message handler is started only when the view model is created.
                    // The reuse branch does not start it again.
                    reusableKeyboardUserControlViewModel.StartWndProcHandler();
                    // only need to add one element that would be shared by all keyboard peripherals even multiple scanners
                    ReusableUserIdScannerCollection.Add(reusableKeyboardUserControlViewModel);
                }
                else
                {
                    // Clearing before re-adding makes the list an exact copy of the current
                    // keyboard peripherals, without duplicates and without entries for peripherals
                    // that are no longer listed.
                    ReusableUserIdScannerCollection[0].Peripherals.Clear();
                    foreach (var scannerInfo in addedKeyboardPeripherals)
                    {
                        ReusableUserIdScannerCollection[0].Peripherals.Add(scannerInfo);
                    }
                }
                // This runs on both the new and the reused view model, so serial scanning restarts
                // with the updated peripheral list after every call.
                ReusableUserIdScannerCollection[0].StartSerialScanning();
            }
        }

        /// <summary>
        /// cheking is marked peripheral as an external device
        /// </summary>
        /// <returns>Is this an external device</returns>
        private bool IsMarkedAsExternalDevice(Peripheral peripheral)
        {
            // A null ExternalCaptureDeviceList means nothing is external. Otherwise the peripheral
            // counts as external when any wrapper's HardwareId equals its PeripheralCode exactly.
            return ExternalCaptureDeviceList != null &&
                    ExternalCaptureDeviceList.Any(externalCaptureDeviceWrapper => externalCaptureDeviceWrapper.HardwareId == peripheral.PeripheralCode);
        }

        /// <summary>
        /// Add the iris that did not exist in the previous tob
        /// </summary>
        private void AddIris()
        {
            // get the iris they're not yet exist in the overview
            var addedIrisList = PeripheralGroupInfo.PeripheralList.Where(x => x.PeripheralType == PeripheralType.IRIS).ToList().Where(IrisNotAdded).ToList();
            // Only irises that IrisNotAdded lets through reach this loop, so the number of new
            // view models equals the number of irises not yet present.
            foreach (var addedIris in addedIrisList)
            {
                //add the added iris here
                ReusableIrisUserControlViewModel reusableIrisUserControlViewModel = new ReusableIrisUserControlViewModel(regionManager, _eventAggregator);
                // The capture handler is attached before StartCapturing, so no image captured at
                // start-up is lost.
                reusableIrisUserControlViewModel.OnImageCapturedEvent += OnIrisImageCaptured;
                // The peripheral is assigned before the device lookup and start, so the view model
                // knows which configured iris it serves.
                reusableIrisUserControlViewModel.Peripheral = addedIris;
                // init values
                if (String.Compare(_clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.EXTERNAL_CLIENT)) == 0)
                {
                    if (DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.DISABLE_USER_ID, false))
                    {
                        // The external client with DISABLE_USER_ID set turns iris detection off.
                        // In every other case it follows IsDetectFacesEnabled, the same setting
                        // that cameras use.
                        reusableIrisUserControlViewModel.EnableDetectIrises = false;
                    }
                    else
                    {
                        reusableIrisUserControlViewModel.EnableDetectIrises = IsDetectFacesEnabled();
                    }
                }
                else
                {
                    reusableIrisUserControlViewModel.EnableDetectIrises = IsDetectFacesEnabled();
                }

                // FirstOrDefault yields null when no device matches, and the cast then yields null
                // too. A matched device that is not an IIrisScanner makes the explicit cast throw
                // InvalidCastException.
                reusableIrisUserControlViewModel.CurrentIris = (IIrisScanner)CaptureDeviceList.Where(new IrisDeviceMatch { addedIris = addedIris }.MatchesDevice).FirstOrDefault();
                // Capture starts before the view model is added to ReusableIrisCollection.
                reusableIrisUserControlViewModel.StartCapturing();
                // Adding here is what lets IrisNotAdded exclude this iris on the next call.
                ReusableIrisCollection.Add(reusableIrisUserControlViewModel);
            }
        }

        /// <summary>
        /// Add the external that did not exist in the previous tob
        /// </summary>
        private void AddExternal()
        {
            // get the external they're not yet exist in the overview
            var addedExternalPeripherals = PeripheralGroupInfo.PeripheralList.Where(x => x.PeripheralType == PeripheralType.External ||
                                                                                                IsMarkedAsExternalDevice(x)).ToList().Where(ExternalScannerNotAdded).ToList();
            // A peripheral is taken either by its External type or because its code appears in
            // ExternalCaptureDeviceList, so a FACE or FINGER entry can also land here.
            // ExternalScannerNotAdded then drops the ones that already have a view model.
            foreach (var addedExternal in addedExternalPeripherals)
            {
                //add the added external here
                ReusableExternalPeripheralUserControlViewModel reusableExternalPeripheralUserControlViewModel = new ReusableExternalPeripheralUserControlViewModel(regionManager, _eventAggregator);
                // The capture handler is subscribed before capture starts, in the same order as
                // for irises and fingers.
                reusableExternalPeripheralUserControlViewModel.OnImageCapturedEvent += OnExternalImageCaptured;
                // The peripheral is set before the scanner lookup below, which matches on this
                // same entry.
                reusableExternalPeripheralUserControlViewModel.Peripheral = addedExternal;
                // init values
                if (String.Compare(_clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.EXTERNAL_CLIENT)) == 0)
                {
                    if (DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.DISABLE_USER_ID, false))
                    {
                        // Detection of modalities follows the same rule as irises: it is off for
                        // the external client when DISABLE_USER_ID is true, and otherwise it
                        // follows IsDetectFacesEnabled.
                        reusableExternalPeripheralUserControlViewModel.EnableDetectModalities = false;
                    }
                    else
                    {
                        reusableExternalPeripheralUserControlViewModel.EnableDetectModalities = IsDetectFacesEnabled();
                    }
                }
                else
                {
                    reusableExternalPeripheralUserControlViewModel.EnableDetectModalities = IsDetectFacesEnabled();
                }
                // The device comes from ExternalCaptureDeviceList rather than CaptureDeviceList,
                // matched by CaptureDeviceMatch. The result is null when nothing matches.
                reusableExternalPeripheralUserControlViewModel.CurrentScanner = ExternalCaptureDeviceList.Where(new CaptureDeviceMatch { p = addedExternal }.MatchesHardwareId).FirstOrDefault();
                // Capture starts here, after the event, peripheral, flag and scanner have been
                // set.
                reusableExternalPeripheralUserControlViewModel.StartCapturing();
                // Adding to ReusableExternalScannerCollection is what ExternalScannerNotAdded
                // checks on later calls.
                ReusableExternalScannerCollection.Add(reusableExternalPeripheralUserControlViewModel);
            }
        }

        /// <summary>
        /// Add the fingers that did not exist in the previous tob
        /// </summary>
        private void AddFinger()
        {
            // get the fingers they're not yet exist in the overview
            var addedFpList = PeripheralGroupInfo.PeripheralList.Where(x => x.PeripheralType == PeripheralType.FINGER).ToList().Where(FpNotAdded).ToList();
            // Only finger peripherals that FpNotAdded accepts are processed, which prevents
            // duplicate finger view models.
            foreach (var addedFp in addedFpList)
            {
                //add the added fp here
                ReusableFingerUserControlViewModel reusableFingerUserControlViewModel = new ReusableFingerUserControlViewModel(regionManager, _eventAggregator);
                // Captured fingerprint images are routed to OnFpFingerImageCaptured.
                reusableFingerUserControlViewModel.OnImageCapturedEvent += OnFpFingerImageCaptured;
                // The configured finger peripheral is attached before the scanner lookup and
                // before capture starts.
                reusableFingerUserControlViewModel.Peripheral = addedFp;
                // init values
                if (String.Compare(_clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.EXTERNAL_CLIENT)) == 0)
                {
                    if (DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.DISABLE_USER_ID, false))
                    {
                        // Finger detection uses the same external-client and DISABLE_USER_ID rule,
                        // and it also falls back to IsDetectFacesEnabled.
                        reusableFingerUserControlViewModel.EnableDetectFingers = false;
                    }
                    else
                    {
                        // With the disable setting off, the external client follows the
                        // face-detection setting like other clients.
                        reusableFingerUserControlViewModel.EnableDetectFingers = IsDetectFacesEnabled();
                    }
                }
                else
                {
                    reusableFingerUserControlViewModel.EnableDetectFingers = IsDetectFacesEnabled();
                }
                // A finger's PeripheralCode is treated as Base64. Its decoded UTF-8 text is
                // compared with each device's HardwareId, unlike cameras, whose codes are compared
                // directly. Text that is not valid Base64 makes Convert.FromBase64String throw
                // FormatException. When no device matches, the result is null.
                reusableFingerUserControlViewModel.CurrentFinger = (IFpScanner)CaptureDeviceList.Where(x => x.HardwareId == System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(addedFp.PeripheralCode))).FirstOrDefault();
                // Capture starts before the view model joins ReusableFingerCollection.
                reusableFingerUserControlViewModel.StartCapturing();
                // Adding here is what lets FpNotAdded skip this finger on the next call.
                ReusableFingerCollection.Add(reusableFingerUserControlViewModel);
            }
            // This is recomputed from the collection after all additions, so it counts every
            // finger view model and not only the ones added in this call.
            FpScannerCount = ReusableFingerCollection.Count(); //Track number of fingerprint scanner available
        }

        /// <summary>
        /// add new capture camera
        /// </summary>
        private void AddNewCameraList()
        {
            // Marks the start of the camera pass; the matching end message is logged after the
            // lock is released.
            logger.Info($"Start cameras on peripheral update");
            // The manual-start type is read once, with CHECK_IN_CHECKOUT_SELECTION as its default,
            // so every camera configured in this pass uses the same value.
            var manualCaptureStartType = DeviceSettingsUtils.GetValueAndCovertFor<ManualCaptureStartTypes>(ServiceSettingKey.MANUAL_CAPTURE_START_TYPE, ManualCaptureStartTypes.CHECK_IN_CHECKOUT_SELECTION);

            // Every read and change of ReusableCameraCollection below happens while holding
            // _object. This keeps this pass from interleaving with other code that locks the same
            // object.
            lock (_object)
            {
                // check added cameras
                var addedCameras = PeripheralGroupInfo.PeripheralList.Where(x => x.PeripheralType == PeripheralType.FACE).ToList();
                // Barcode entries whose code ends in "BARCODE_EXT" stand for barcode reading
                // through a camera, and they are handled by this method rather than by
                // AddUserIdPeripheral.
                var addedBarcodeFromGenericScanners = PeripheralGroupInfo.PeripheralList.Where(x => x.PeripheralType == PeripheralType.BARCODE && x.PeripheralCode.EndsWith("BARCODE_EXT")).ToList();

                // start cameras if they're new
                foreach (var updatedCamera in addedCameras)
                {
                    // Despite its name, this flag becomes true when the camera is already handled:
                    // either it has a view model, or it has just been attached to a barcode view
                    // model. New view models are created only while it stays false.
                    bool isNewCamera = false;
                    foreach (var reusableFaceCaptureCamera in ReusableCameraCollection)
                    {
                        Peripheral peripheral = null;
                        // A view model whose Peripheral has no FACE entry leaves peripheral null
                        // and cannot match.
                        reusableFaceCaptureCamera.Peripheral.TryGetValue(PeripheralType.FACE, out peripheral);
                        // Codes are compared exactly, so a camera that already has a view model is
                        // skipped.
                        if (peripheral != null && peripheral.PeripheralCode == updatedCamera.PeripheralCode)
                        {
                            isNewCamera = true;
                            break;
                        }
                    }

                    // A camera with no FACE view model may still pair with a barcode-only view
                    // model. For example, camera code X pairs with a view model that holds a
                    // BARCODE entry coded "XBARCODE_EXT".
                    if (!isNewCamera)
                    {
                        foreach (var reusableBarcodeCaptureCamera in ReusableCameraCollection)
                        {
                            Peripheral peripheral = null;
                            reusableBarcodeCaptureCamera.Peripheral.TryGetValue(PeripheralType.BARCODE, out peripheral);
                            if (peripheral != null && (peripheral.PeripheralCode == ($"{updatedCamera.PeripheralCode}BARCODE_EXT")))
                            {
                                isNewCamera = true;
                                // The manual-capture and multi-face options are set only when the
                                // licensing service reports free. Otherwise they keep the values
                                // the view model already has.
                                if (_licensingService.IsFree())
                                {
                                    if (manualCaptureStartType == ManualCaptureStartTypes.SELECT_START_BUTTON)
                                    {
                                        // Manual capture is allowed only when the start type is
                                        // SELECT_START_BUTTON.
                                        reusableBarcodeCaptureCamera.AllowManualCapture = true;
                                    }
                                    else
                                    {
                                        reusableBarcodeCaptureCamera.AllowManualCapture = false;
                                    }
                                    reusableBarcodeCaptureCamera.IsMultiFaceEnabled = _settings.IsMultifaceEnabled;
                                }
                                // The paired barcode view model now also captures camera frames
                                // for faces.
                                reusableBarcodeCaptureCamera.EnableCameraCapture = true;
                                // init values
                                if (String.Compare(_clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.EXTERNAL_CLIENT)) == 0)
                                {
                                    if (DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.DISABLE_USER_ID, false))
                                    {
                                        // Face detection follows the external-client and
                                        // DISABLE_USER_ID rule used throughout, and otherwise
                                        // IsDetectFacesEnabled.
                                        reusableBarcodeCaptureCamera.EnableDetectFaces = false;
                                    }
                                    else
                                    {
                                        reusableBarcodeCaptureCamera.EnableDetectFaces = IsDetectFacesEnabled();
                                    }
                                }
                                else
                                {
                                    reusableBarcodeCaptureCamera.EnableDetectFaces = IsDetectFacesEnabled();
                                }
                                // The camera becomes the FACE entry of the existing barcode view
                                // model, so one view model serves both roles and no second camera
                                // view model is created.
                                reusableBarcodeCaptureCamera.Peripheral.Add(PeripheralType.FACE, updatedCamera);
                                // Only the first paired view model takes the camera.
                                break;
                            }
                        }
                    }

                    // Reached only when the camera neither has a FACE view model nor pairs with a
                    // barcode one, so a new view model is built for it.
                    if (!isNewCamera)
                    {
                        //add the added camera here
                        ReusableCameraUserControlViewModel reusableCameraUserControlViewModel = new ReusableCameraUserControlViewModel(regionManager, _eventAggregator, true);
                        if (_licensingService.IsFree())
                        {
                            if (manualCaptureStartType == ManualCaptureStartTypes.SELECT_START_BUTTON)
                            {
                                // On a free license, this sets manual capture and multi-face the
                                // same way as in the paired case above.
                                reusableCameraUserControlViewModel.AllowManualCapture = true;
                            }
                            else
                            {
                                reusableCameraUserControlViewModel.AllowManualCapture = false;
                            }
                            reusableCameraUserControlViewModel.IsMultiFaceEnabled = _settings.IsMultifaceEnabled;
                        }
                        // Camera capture is on; barcode capture is left unset here because this
                        // view model starts with only a FACE entry.
                        reusableCameraUserControlViewModel.EnableCameraCapture = true;

                        // init values
                        if (String.Compare(_clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.EXTERNAL_CLIENT)) == 0)
                        {
                            if (DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.DISABLE_USER_ID, false))
                            {
                                // For the external client with DISABLE_USER_ID true, face
                                // detection is off. In all other cases it follows
                                // IsDetectFacesEnabled.
                                reusableCameraUserControlViewModel.EnableDetectFaces = false;
                            }
                            else
                            {
                                reusableCameraUserControlViewModel.EnableDetectFaces = IsDetectFacesEnabled();
                            }
                        }
                        else
                        {
                            reusableCameraUserControlViewModel.EnableDetectFaces = IsDetectFacesEnabled();
                        }
                        // All three handlers are attached before StartCapturing, so images,
                        // barcodes and settings changes from the first frames are delivered.
                        reusableCameraUserControlViewModel.OnImageCapturedEvent += OnCameraImageCaptured; // include barcode when detect it from camera
                        reusableCameraUserControlViewModel.OnBarcodeCapturedEvent += OnCameraBarcodeCaptured;
                        reusableCameraUserControlViewModel.OnCaptureSettingsChangedEvent += OnCaptureSettingsChanged;
                        // The device is matched on the raw PeripheralCode. When nothing matches,
                        // CurrentCamera is null.
                        reusableCameraUserControlViewModel.CurrentCamera = (IFrameSource)CaptureDeviceList.Where(x => x.HardwareId == updatedCamera.PeripheralCode).FirstOrDefault();

                        // Recording the FACE entry is what lets later passes and the barcode loop
                        // below recognise this view model.
                        reusableCameraUserControlViewModel.Peripheral.Add(PeripheralType.FACE, updatedCamera);
                        // Capture starts only after the device and peripheral are set.
                        reusableCameraUserControlViewModel.StartCapturing();
                        ReusableCameraCollection.Add(reusableCameraUserControlViewModel);
                    }
                }

                // start barcode related camera
                foreach (var updatedRelatedBarcode in addedBarcodeFromGenericScanners)
                {
                    // As with cameras, true means this barcode entry is already served by some
                    // view model.
                    bool isNewBarcode = false;
                    foreach (var reusableFaceCaptureCamera in ReusableCameraCollection)
                    {
                        Peripheral peripheral = null;
                        reusableFaceCaptureCamera.Peripheral.TryGetValue(PeripheralType.BARCODE, out peripheral);
                        // An exact match on the full "BARCODE_EXT" code means a view model already
                        // holds this barcode.
                        if (peripheral != null && peripheral.PeripheralCode == updatedRelatedBarcode.PeripheralCode)
                        {
                            isNewBarcode = true;
                            break;
                        }
                    }

                    // An unserved barcode is next paired with a FACE view model whose code plus
                    // "BARCODE_EXT" equals the barcode code. This includes a camera that was added
                    // earlier in this same call.
                    if (!isNewBarcode)
                    {
                        foreach (var reusableBarcodeCaptureCamera in ReusableCameraCollection)
                        {
                            Peripheral peripheral = null;
                            reusableBarcodeCaptureCamera.Peripheral.TryGetValue(PeripheralType.FACE, out peripheral);
                            if (peripheral != null && (peripheral.PeripheralCode + "BARCODE_EXT" == updatedRelatedBarcode.PeripheralCode))
                            {
                                isNewBarcode = true;
                                // The paired camera view model gains barcode capture alongside its
                                // face capture.
                                reusableBarcodeCaptureCamera.EnableBarcodeCapture = true;
                                // init values
                                if (String.Compare(_clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.EXTERNAL_CLIENT)) == 0)
                                {
                                    if (DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.DISABLE_USER_ID, false))
                                    {
                                        // Barcode detection is off for the external client with
                                        // DISABLE_USER_ID true. Otherwise it follows
                                        // IsCaptureOnTypingEnabled, like the keyboard's Enter key,
                                        // and not the face setting.
                                        reusableBarcodeCaptureCamera.EnableDetectBarcode = false;
                                    }
                                    else
                                    {
                                        reusableBarcodeCaptureCamera.EnableDetectBarcode = IsCaptureOnTypingEnabled();
                                    }
                                }
                                else
                                {
                                    reusableBarcodeCaptureCamera.EnableDetectBarcode = IsCaptureOnTypingEnabled();
                                }
                                // Only the first paired view model receives the BARCODE entry.
                                reusableBarcodeCaptureCamera.Peripheral.Add(PeripheralType.BARCODE, updatedRelatedBarcode);
                                break;
                            }
                        }
                    }

                    // With no existing or paired view model, a barcode-only camera view model is
                    // created.
                    if (!isNewBarcode)
                    {
                        //add the added camera here
                        ReusableCameraUserControlViewModel reusableCameraUserControlViewModel = new ReusableCameraUserControlViewModel(regionManager, _eventAggregator, true);

                        // Camera capture is not set here, so this view model reads barcodes only
                        // until a paired FACE camera is attached in a later pass.
                        reusableCameraUserControlViewModel.EnableBarcodeCapture = true;

                        // init values
                        if (String.Compare(_clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.EXTERNAL_CLIENT)) == 0)
                        {
                            if (DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.DISABLE_USER_ID, false))
                            {
                                // Same rule as the paired case: barcode detection is off under the
                                // external-client disable setting and otherwise follows capture on
                                // typing.
                                reusableCameraUserControlViewModel.EnableDetectBarcode = false;
                            }
                            else
                            {
                                reusableCameraUserControlViewModel.EnableDetectBarcode = IsCaptureOnTypingEnabled();
                            }
                        }
                        else
                        {
                            reusableCameraUserControlViewModel.EnableDetectBarcode = IsCaptureOnTypingEnabled();
                        }

                        // The same three handlers as for face cameras, attached before capture
                        // starts.
                        reusableCameraUserControlViewModel.OnImageCapturedEvent += OnCameraImageCaptured; // include barcode when detect it from camera
                        reusableCameraUserControlViewModel.OnBarcodeCapturedEvent += OnCameraBarcodeCaptured;
                        reusableCameraUserControlViewModel.OnCaptureSettingsChangedEvent += OnCaptureSettingsChanged;
                        // The device is found by appending the suffix to each HardwareId. For
                        // example, HardwareId X matches barcode code "XBARCODE_EXT". When nothing
                        // matches, the result is null.
                        reusableCameraUserControlViewModel.CurrentCamera = (IFrameSource)CaptureDeviceList.Where(x => x.HardwareId + "BARCODE_EXT" == updatedRelatedBarcode.PeripheralCode).FirstOrDefault();

                        // The BARCODE entry is what a later face camera with the matching code
                        // will pair with.
                        reusableCameraUserControlViewModel.Peripheral.Add(PeripheralType.BARCODE, updatedRelatedBarcode);
                        // Capture begins after the device and the barcode entry are set.
                        reusableCameraUserControlViewModel.StartCapturing();
                        ReusableCameraCollection.Add(reusableCameraUserControlViewModel);
                    }
                }
            }
            // Logged after the lock is released, once both loops have run.
            logger.Info($"End start cameras on peripheral update");
        }


        /// <summary>
        /// Maps a liveness name to LivenessMode without regard to letter case. A null, empty or
        /// unknown string returns None, because each string.Equals call returns false for it. For
        /// example, "passive_and_active" gives PassiveAndActive; the separate "PASSIVE" check does
        /// not match it, because the whole string must be equal.
        /// </summary>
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

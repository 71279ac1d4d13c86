/*
 * Controls a networked camera through native UMXPrevLib calls and turns the data it sends back
 * into .NET events. StartCapture checks that the device reports the Slave camera mode, then starts
 * the camera with the per-call mode flags and this instance's YUV and TCP preview fields, so those
 * fields must be set before starting. An optional worker thread counts seconds and, when the limit
 * passes, stops the capture and raises onCaptureTimedOut. ReceivedPrevData and the three
 * ReceivedBioData methods convert native structures into Preview and CaptureCompleted entities;
 * the latter cancel the timeout, clear the busy flag and raise onCaptureCompleted. The timeout
 * state is shared through the inherited TimeoutThread and IsRunTimeout members.
 */
using AlraTo.Client.Events;
using AlraTo.Client.Exceptions;
using System;
using System.Globalization;
using System.Threading;
using System.Runtime.InteropServices;
using AlraTo.Client.Entities;
using CaptureCompletedEventArgs = AlraTo.Client.Events.CaptureCompletedEventArgs;
using PreviewImageEventArgs = AlraTo.Client.Events.PreviewImageEventArgs;
using AlraTo.Client.Enums;

namespace AlraTo.Client.CLib_Operators
{
    /// <summary>
    /// Camera operations on one device, built on the inherited handle, address, lock id and locking
    /// connection, which every native call here passes through.
    /// </summary>
    internal class CameraOperator : OperatorBase
    {
        /// <summary>
        /// Handlers receive one decoded preview frame per ReceivedPrevData call.
        /// </summary>
        public delegate void PreviewImageEventHandler(PreviewImageEventArgs previewImageEventArgs);

        public delegate void CaptureCompletedEventHandler(CaptureCompletedEventArgs captureCompletedEventArgs);

        public delegate void CaptureTimedOutEventHandler();

        /// <summary>
        /// Raised synchronously on the thread that calls ReceivedPrevData, and only when at least
        /// one handler is attached.
        /// </summary>
        public event PreviewImageEventHandler onPreviewImage;

        /// <summary>
        /// Raised by each ReceivedBioData method even when the device status is not OK or the
        /// collection is empty; in that case CaptureData is never assigned, so handlers must check
        /// it before use.
        /// </summary>
        public event CaptureCompletedEventHandler onCaptureCompleted;

        /// <summary>
        /// Raised from the timeout worker thread, not from the caller of StartCapture, after the
        /// timed-out capture has been stopped or the stop attempt has failed.
        /// </summary>
        public event CaptureTimedOutEventHandler onCaptureTimedOut;

        /// <summary>
        /// RawData keeps the decoded bitmap bytes on the capture result and ImageData builds image
        /// objects from them; both default to true and are read again for every eye and face image
        /// of each capture.
        /// </summary>
        public bool RawData = true;

        public bool ImageData = true;

        /// <summary>
        /// Sent to the device by StartCamera and also used when decoding capture images:
        /// YUVSub2Mode governs the iris-off-face image, FaceYUVSub2Mode governs the face images.
        /// </summary>
        public bool YUVSub2Mode = true;

        public bool FaceYUVSub2Mode = true;

        /// <summary>
        /// Applied to every decoded eye and face image; the enrol templates in the later record
        /// versions are always decoded without a flip.
        /// </summary>
        public bool VerticalFlip = false;

        /// <summary>
        /// Copied into the start request only; SetTCPPreviewMode neither reads nor changes this
        /// field.
        /// </summary>
        public bool TCPPreviewMode = false;

        /// <summary>
        /// Held only by StartCapture, so two concurrent starts on one instance run one after the
        /// other; the other methods do not take it.
        /// </summary>
        private object cameraLock = new object();

        /// <summary>
        /// Set only when the device answers a start request with success and the status "Started
        /// camera", and cleared by StopCamera and by each ReceivedBioData method.
        /// </summary>
        private bool _isBusy = false;

        /// <summary>
        /// Hands the locking connection to the base class's Init; the members used by the device
        /// calls below are inherited, not declared in this class.
        /// </summary>
        public CameraOperator(UMXCLockingConnection lockingConnection)
        {
            this.Init(lockingConnection);
        }

        /// <summary>
        /// A timeout of zero or below starts no timer; a positive value is in seconds and the
        /// capture is stopped roughly one second after it, as traced in Thread_TimeOutEvent. Throws
        /// before starting anything when the lock check fails, the config read fails or the device
        /// is not in Slave mode.
        /// </summary>
        public void StartCapture(bool faceMode = false, bool glassesMode = false, bool bothEyeMode = false, bool eitherEyeMode = false, bool faceFullResolution = false, bool recogMode = false, int timeout = -1)
        {
            this.CheckLockState();

            // The config check, the start request and the timer setup run as one unit per
            // instance, so a second start cannot slip in between the mode check and the start.
            lock (cameraLock)
            {
                CAMERA_CONFIGURATION configuration = new CAMERA_CONFIGURATION();
                // The current configuration is read from the device before every start because
                // only its mode decides whether capture may begin.
                int result = UMXPrevLib.umxc_getCameraConfig(PrevHandle, this.IPAddress, this.LockUID, ref configuration);
                _lockingConnection.HandleException(result);

                var checkMode = this.ConvertCameraConfigToClass(configuration);
                // The mode string decoded from the device is compared with the enum name itself,
                // so the device must report exactly "Slave"; any other text throws with that text
                // as the mode.
                if (checkMode.Mode != CameraMode.Slave.ToString())
                    throw new InvalidCaptureModeException(checkMode.Mode);

                // May throw after the mode check, in which case no timeout thread is created
                // because the exception leaves the lock first.
                this.StartCamera(faceMode, glassesMode, bothEyeMode, eitherEyeMode, faceFullResolution, recogMode);

                //Init Time out object for thread
                if (timeout > 0)
                {
                    // The flag is set before the thread starts so its loop condition holds on the
                    // first check; replacing TimeoutThread also makes any older timer thread stop
                    // at its next check, since each one exits once TimeoutThread is no longer
                    // itself.
                    IsRunTimeout = true;
                    TimeoutThread = new Thread(this.Thread_TimeOutEvent);
                    TimeoutThread.Start(timeout);
                }
            }
        }

        /// <summary>
        /// Also called from the timeout thread when a capture runs too long, so it must not depend
        /// on the StartCapture lock.
        /// </summary>
        public void StopCapture()
        {
            this.CheckLockState();

            // Cancelling first means the timer loop exits within about one second instead of
            // firing while the stop is in progress.
            if (TimeoutThread != null)
            {
                IsRunTimeout = false;
                TimeoutThread = null;
            }

            CAMERA_CONFIGURATION configuration = new CAMERA_CONFIGURATION();
            int result = UMXPrevLib.umxc_getCameraConfig(PrevHandle, this.IPAddress, this.LockUID, ref configuration);
            _lockingConnection.HandleException(result);

            // The same Slave mode check as StartCapture; in any other mode this throws and the
            // camera is left running.
            var checkMode = this.ConvertCameraConfigToClass(configuration);
            if (checkMode.Mode != CameraMode.Slave.ToString())
                throw new InvalidCaptureModeException(checkMode.Mode);

            // StopCamera repeats the timer cancellation, so calling it directly is also enough to
            // end a pending timeout.
            this.StopCamera();
        }

        /// <summary>
        /// Builds the start request from the six per-call flags plus the three instance mode
        /// fields, sends it, and interprets the device's status text in the response.
        /// </summary>
        private void StartCamera(bool face, bool glasses, bool bothEye, bool eitherEye, bool faceFullResolution, bool recog)
        {
            this.CheckLockState();

            CAMERA_CONTROL_DATA cam_data = new CAMERA_CONTROL_DATA();
            cam_data.faceMode = face;
            cam_data.glassesMode = glasses;
            cam_data.bothEyeMode = bothEye;
            cam_data.eitherEyeMode = eitherEye;
            cam_data.faceFullResolution = faceFullResolution;
            cam_data.recogMode = recog;
            // These three come from the instance fields rather than parameters, so their values at
            // the moment of the call are what the device receives.
            cam_data.yuvSub2 = YUVSub2Mode;
            cam_data.faceYuvSub2 = FaceYUVSub2Mode;
            cam_data.tcpPreviewMode = TCPPreviewMode;

            CAMERA_CONTROL_RESPONSE_DATA cam_cont_response_data = new CAMERA_CONTROL_RESPONSE_DATA();
            int result = UMXPrevLib.umxc_startCamera(PrevHandle, IPAddress, LockUID, cam_data, ref cam_cont_response_data);

            _lockingConnection.HandleException(result);

            // The response status is a native buffer decoded to text; the checks below compare it
            // with exact strings.
            string status_msg = CALTANORConverter.GetString(cam_cont_response_data.status);
            // Only these two failure texts throw; any other failure status, or a success with a
            // different message, returns quietly and leaves _isBusy unchanged.
            if (!cam_cont_response_data.success && status_msg == "Already started")
                throw new DeviceInvalidOperationException("Error starting camera. Already started.");
            else if (!cam_cont_response_data.success && status_msg == "DB is full")
                throw new DeviceInvalidOperationException("Error starting camera. DB is full.");
            else if (cam_cont_response_data.success && status_msg == "Started camera")
                this._isBusy = true;
        }

        /// <summary>
        /// Stops the camera and clears the busy flag only when both result checks pass; if either
        /// throws, IsRunning keeps returning true.
        /// </summary>
        private void StopCamera()
        {
            this.CheckLockState();

            if (TimeoutThread != null)
            {
                IsRunTimeout = false;
                TimeoutThread = null;
            }

            int result = UMXPrevLib.umxc_stopCamera(PrevHandle, IPAddress, LockUID);

            // A zero result is treated as failure before the general HandleException check runs.
            if (result == 0)
                throw new DeviceInvalidOperationException("Stop camera failed!");

            // Non-zero results still go through the connection's shared error handling, which may
            // throw for other codes.
            _lockingConnection.HandleException(result);

            // Reached only after a successful stop, so IsRunning turns false here or when capture
            // data arrives.
            this._isBusy = false;
        }

        /// <summary>
        /// Unlike the capture methods, this performs no lock-state check before the native call.
        /// </summary>
        public void Reboot()
        {
            int result = UMXPrevLib.umxc_reboot(PrevHandle, IPAddress, LockUID);

            _lockingConnection.HandleException(result);
        }

        /// <summary>
        /// Sets the mode on the native preview handle only, without device address or lock id, and
        /// the TCPPreviewMode field used by StartCamera is not updated.
        /// </summary>
        public void SetTCPPreviewMode(bool on)
        {
            int result = UMXPrevLib.umxc_setTCPPreviewMode(PrevHandle, on);

            // Only a result of exactly 1 counts as success here, unlike the other calls that pass
            // their result to HandleException.
            if (result != 1)
                throw new AlraTo.Client.DeviceInvalidOperationException("Failed to set TCP mode");
        }

        /// <summary>
        /// Reflects the last known state: true after a confirmed start, false after a stop or after
        /// any capture data arrives, including an empty or failed result.
        /// </summary>
        public bool IsRunning()
        {
            return this._isBusy;
        }

        /// <summary>
        /// Sends one subject record, built from the template and names, to the device for matching;
        /// the response is read only for errors and nothing is returned.
        /// </summary>
        public void MatchTemplate(EnrolTemplate irisTemplate, string uuid, string name, string seqUid)
        {
            SUBJECT_DATA subjectData = this.ConvertToSubjectData(irisTemplate, uuid, name);
            // A caller-supplied sequence id replaces the random one generated by
            // ConvertToSubjectData; null or empty keeps the generated value.
            if (!string.IsNullOrEmpty(seqUid))
                subjectData.seqUID = seqUid;

            CAMERA_CONTROL_DATA matchingCameraResponse = new CAMERA_CONTROL_DATA();
            int result = UMXPrevLib.umxc_matchTemplate(PrevHandle, IPAddress, LockUID, subjectData, ref matchingCameraResponse);

            _lockingConnection.HandleException(result);

            // After HandleException passes, only specific failure texts are turned into
            // exceptions; a failed response with any other text returns without error.
            string status_msg = CALTANORConverter.GetString(matchingCameraResponse.status);
            if (!matchingCameraResponse.success && status_msg == "Not launcher mode")
                throw new Client.DeviceInvalidOperationException("Error match template. Not launcher mode.");
            else if (!matchingCameraResponse.success && status_msg == "blah blah")
                throw new Client.DeviceInvalidOperationException("Error match template. blah blah.");
            else if (!matchingCameraResponse.success && status_msg == "blah blah 2")
                throw new Client.DeviceInvalidOperationException("Error match template. blah blah 2.");
        }

        /// <summary>
        /// Converts one native preview frame into event arguments and raises onPreviewImage; the
        /// face field may hold a type marker or the image itself.
        /// </summary>
        public void ReceivedPrevData(PREVIEW_DATA previewData)
        {
            PreviewImageEventArgs args = new PreviewImageEventArgs();
            args.FaceIrisCapture = new Client.Entities.Preview();
            // The decoded FaceImage text first serves as the data type; the branches below decide
            // whether it is a marker or image content.
            args.FaceIrisCapture.DataType = CALTANORConverter.GetString(previewData.FaceImage);
            args.FaceIrisCapture.LeftEye = CALTANORConverter.GetImage(CALTANORConverter.GetString(previewData.LeftEye));
            args.FaceIrisCapture.RightEye = CALTANORConverter.GetImage(CALTANORConverter.GetString(previewData.RightEye));

            // "info" frames carry no face picture; "image" frames carry it in the separate raw
            // buffer; any other text is taken as the face image data and decoded directly.
            if (args.FaceIrisCapture.DataType == "info")
                args.FaceIrisCapture.FaceImage = null;
            else if (args.FaceIrisCapture.DataType == "image")
            {
                // When the raw size is zero the face image stays unset even though the type says
                // "image".
                if (previewData.FaceRawSize > 0)
                {
                    byte[] byteArray = new byte[previewData.FaceRawSize];
                    // Copies FaceRawSize bytes out of native memory into a managed array, so the
                    // picture does not depend on the native buffer after this call.
                    Marshal.Copy(previewData.FaceRaw, byteArray, 0, previewData.FaceRawSize);
                    var b64 = CALTANORConverter.GetString(byteArray);
                    args.FaceIrisCapture.FaceImage = CALTANORConverter.GetImage(byteArray);
                }
            }
            else
            {
                // The text is passed to GetImage and the type is then rewritten to "image", so
                // handlers see the same type as for the raw-buffer case.
                args.FaceIrisCapture.FaceImage = CALTANORConverter.GetImage(args.FaceIrisCapture.DataType);
                args.FaceIrisCapture.DataType = "image";
            }

            // The eye geometry, distances and switch flag are copied as they are, with no
            // conversion or flipping, even when VerticalFlip is set.
            args.FaceIrisCapture.AvgDistance = previewData.AvgDistance;
            args.FaceIrisCapture.LeftBoundary = previewData.LeftBoundary;
            args.FaceIrisCapture.RightBoundary = previewData.RightBoundary;
            args.FaceIrisCapture.LeftIrisCenterX = previewData.LeftIrisCenterX;
            args.FaceIrisCapture.RightIrisCenterX = previewData.RightIrisCenterX;
            args.FaceIrisCapture.LeftIrisCenterY = previewData.LeftIrisCenterY;
            args.FaceIrisCapture.RightIrisCenterY = previewData.RightIrisCenterY;
            args.FaceIrisCapture.LeftEyeCenterX = previewData.LeftEyeCenterX;
            args.FaceIrisCapture.RightEyeCenterX = previewData.RightEyeCenterX;
            args.FaceIrisCapture.LeftEyeCenterY = previewData.LeftEyeCenterY;
            args.FaceIrisCapture.RightEyeCenterY = previewData.RightEyeCenterY;
            args.FaceIrisCapture.LeftIrisRadius = previewData.LeftIrisRadius;
            args.FaceIrisCapture.RightIrisRadius = previewData.RightIrisRadius;
            args.FaceIrisCapture.LeftDistance = previewData.LeftDistance;
            args.FaceIrisCapture.RightDistance = previewData.RightDistance;
            args.FaceIrisCapture.SwitchFlag = previewData.SwitchFlag;

            // The handler runs synchronously on the thread that delivered the frame.
            if (onPreviewImage != null)
            {
                onPreviewImage(args);
            }
        }

        /// <summary>
        /// Handles the first record version, where every image arrives as a base64 string; only the
        /// first entry of the collection is used and any further entries are ignored.
        /// </summary>
        public void ReceivedBioDataVer1(BIOMETRIC_DATA_VER1_COLLECTION bioDatas)
        {
            // Capture data ends the capture, so the pending timeout is cancelled before decoding;
            // otherwise the timer could still stop the camera and report a timeout.
            if (TimeoutThread != null)
            {
                IsRunTimeout = false;
                TimeoutThread = null;
            }

            CaptureCompletedEventArgs args = new CaptureCompletedEventArgs();
            var captureResult = new Client.Entities.CaptureCompleted();

            // Both a status of UMXC_HTTP_RESP_OK and at least one entry are required; otherwise
            // the event is still raised, with an args object whose CaptureData was never assigned.
            if (bioDatas.StatusCode == UMXResult.UMXC_HTTP_RESP_OK && bioDatas.Count != 0)
            {
                BIOMETRIC_DATA_VER1 bioData = bioDatas.bio_datas[0];
                
                //Set EncounterID, Timestamp, SerialNumber
                captureResult.EncounterId = CALTANORConverter.GetString(bioData.encounterId);
                // The timestamp text goes through DateTime.Parse with RoundtripKind, so a time
                // zone or UTC marker in the text is kept in the resulting Kind.
                captureResult.Timestamp = DateTime.Parse(CALTANORConverter.GetString(bioData.timestamp), null, DateTimeStyles.RoundtripKind);
                captureResult.SerialNumber = CALTANORConverter.GetString(bioData.serialNumber);

                //Set left iris parameter
                string left_iris_b64 = CALTANORConverter.GetString(bioData.leftEye);
                if (!string.IsNullOrEmpty(left_iris_b64))
                {
                    // Eye images are decoded with the sub-sampling option off and only the
                    // vertical flip applied; unlike the face images, the result is not checked for
                    // null before use.
                    var leftImgByteArray = CALTANORConverter.GetByteFromBase64(left_iris_b64, false, this.VerticalFlip);
                    if (RawData)
                        captureResult.LeftEye8bitBmpByteArray = leftImgByteArray;
                    if (ImageData)
                        captureResult.LeftEye = CALTANORConverter.GetImage(leftImgByteArray);
                    captureResult.LeftEyeImageQualityMetrics = new Client.Entities.ImageQualityMetrics(bioData.leftEyeUsableIrisArea, bioData.leftEyeQualityScore, bioData.leftEyeQualityOk.Value);
                    captureResult.LeftEyeDuplicateUUID = CALTANORConverter.GetString(bioData.leftEyeDuplicateUUID);
                }

                //Set right iris parameter
                string right_iris_b64 = CALTANORConverter.GetString(bioData.rightEye);
                if (!string.IsNullOrEmpty(right_iris_b64))
                {
                    var rightImgByteArray = CALTANORConverter.GetByteFromBase64(right_iris_b64, false, this.VerticalFlip);
                    if (RawData)
                        captureResult.RightEye8bitBmpByteArray = rightImgByteArray;
                    if (ImageData)
                        captureResult.RightEye = CALTANORConverter.GetImage(rightImgByteArray);
                    captureResult.RightEyeImageQualityMetrics = new Client.Entities.ImageQualityMetrics(bioData.rightEyeUsableIrisArea, bioData.rightEyeQualityScore, bioData.rightEyeQualityOk.Value);
                    captureResult.RightEyeDuplicateUUID = CALTANORConverter.GetString(bioData.rightEyeDuplicateUUID);
                }

                //Set enrol iris template
                captureResult.EnrolTemplate = new EnrolTemplate(bioData.leftEyeEnrolTemplate, bioData.rightEyeEnrolTemplate);

                //Set iris off face image
                string irisOffFace = CALTANORConverter.GetString(bioData.irisOffFace);
                if (!string.IsNullOrEmpty(irisOffFace))
                {
                    // The iris-off-face image uses YUVSub2Mode, while the off-face images below
                    // use FaceYUVSub2Mode and the on-face images use no sub-sampling option.
                    var irisOffFace2BitDepth = CALTANORConverter.GetByteFromBase64(irisOffFace, this.YUVSub2Mode, this.VerticalFlip);

                    if (RawData)
                        captureResult.IrisOffFace24bitBmpByteArray = irisOffFace2BitDepth;
                    if (ImageData)
                        captureResult.IrisOffFace = CALTANORConverter.GetImage(irisOffFace2BitDepth);
                }

                //Set far off face image
                string farOffFace = CALTANORConverter.GetString(bioData.farOffFace);
                if (!string.IsNullOrEmpty(farOffFace))
                {
                    // Face feature info, enrol feature and duplicate id are set only when decoding
                    // returns bytes, so a face that fails to decode leaves all of its fields
                    // empty.
                    var farOffFace2BitDepth = CALTANORConverter.GetByteFromBase64(farOffFace, this.FaceYUVSub2Mode, this.VerticalFlip);
                    if (farOffFace2BitDepth != null)
                    {
                        if (RawData)
                            captureResult.FarOffFace24bitBmpByteArray = farOffFace2BitDepth;
                        if (ImageData)
                            captureResult.FarOffFace = CALTANORConverter.GetImage(farOffFace2BitDepth);
                        captureResult.FarOffFaceFeatureInfo = new Client.Entities.FaceFeatureInfo(bioData.farOffFaceEyeWidth, bioData.farOffFaceFeatureSize, bioData.farOffFaceFrontalScore, bioData.farOffFaceLeftEyeX, bioData.farOffFaceRightEyeX, bioData.farOffFaceRoll, bioData.farOffFaceScore, bioData.farOffFaceLEDState, bioData.farOffFaceAlgoVersion);
                        captureResult.EnrolFarOffFaceFeature = new Client.Entities.EnrolFaceFeature(bioData.farOffFaceFeature);
                        captureResult.FarOffFaceDuplicateUUID = CALTANORConverter.GetString(bioData.farOffFaceDuplicateUUID);
                    }
                }

                //Set far on face image
                string farOnFace = CALTANORConverter.GetString(bioData.farOnFace);
                if (!string.IsNullOrEmpty(farOnFace))
                {
                    // On-face images are decoded with the sub-sampling option off, whichever face
                    // mode is set.
                    var farOnFace2BitDepth = CALTANORConverter.GetByteFromBase64(farOnFace, false, this.VerticalFlip);
                    if (farOnFace2BitDepth != null)
                    {
                        if (RawData)
                            captureResult.FarOnFace8bitBmpByteArray = farOnFace2BitDepth;
                        if (ImageData)
                            captureResult.FarOnFace = CALTANORConverter.GetImage(farOnFace2BitDepth);
                        captureResult.FarOnFaceFeatureInfo = new Client.Entities.FaceFeatureInfo(bioData.farOnFaceEyeWidth, bioData.farOnFaceFeatureSize, bioData.farOnFaceFrontalScore, bioData.farOnFaceLeftEyeX, bioData.farOnFaceRightEyeX, bioData.farOnFaceRoll, bioData.farOnFaceScore, bioData.farOnFaceLEDState, bioData.farOnFaceAlgoVersion);
                        captureResult.EnrolFarOnFaceFeature = new Client.Entities.EnrolFaceFeature(bioData.farOnFaceFeature);
                        captureResult.FarOnFaceDuplicateUUID = CALTANORConverter.GetString(bioData.farOnFaceDuplicateUUID);
                    }
                }

                string nearOffFace = CALTANORConverter.GetString(bioData.nearOffFace);
                if (!string.IsNullOrEmpty(nearOffFace))
                {
                    var nearOffFace2BitDepth = CALTANORConverter.GetByteFromBase64(nearOffFace, this.FaceYUVSub2Mode, this.VerticalFlip);
                    if (nearOffFace2BitDepth != null)
                    {
                        if (RawData)
                            captureResult.NearOffFace24bitBmpByteArray = nearOffFace2BitDepth;
                        if (ImageData)
                            captureResult.NearOffFace = CALTANORConverter.GetImage(nearOffFace2BitDepth);
                        captureResult.NearOffFaceFeatureInfo = new Client.Entities.FaceFeatureInfo(bioData.nearOffFaceEyeWidth, bioData.nearOffFaceFeatureSize, bioData.nearOffFaceFrontalScore, bioData.nearOffFaceLeftEyeX, bioData.nearOffFaceRightEyeX, bioData.nearOffFaceRoll, bioData.nearOffFaceScore, bioData.nearOffFaceLEDState, bioData.nearOffFaceAlgoVersion);
                        captureResult.EnrolNearOffFaceFeature = new Client.Entities.EnrolFaceFeature(bioData.nearOffFaceFeature);
                        captureResult.NearOffFaceDuplicateUUID = CALTANORConverter.GetString(bioData.nearOffFaceDuplicateUUID);
                    }
                }

                //Set near on face image
                string nearOnFace = CALTANORConverter.GetString(bioData.nearOnFace);
                if (!string.IsNullOrEmpty(nearOnFace))
                {
                    var nearOnFace2BitDepth = CALTANORConverter.GetByteFromBase64(nearOnFace, false, this.VerticalFlip);
                    if (nearOnFace2BitDepth != null)
                    {
                        if (RawData)
                            captureResult.NearOnFace8bitBmpByteArray = nearOnFace2BitDepth;
                        if (ImageData)
                            captureResult.NearOnFace = CALTANORConverter.GetImage(nearOnFace2BitDepth);
                        captureResult.NearOnFaceFeatureInfo = new Client.Entities.FaceFeatureInfo(bioData.nearOnFaceEyeWidth, bioData.nearOnFaceFeatureSize, bioData.nearOnFaceFrontalScore, bioData.nearOnFaceLeftEyeX, bioData.nearOnFaceRightEyeX, bioData.nearOnFaceRoll, bioData.nearOnFaceScore, bioData.nearOnFaceLEDState, bioData.nearOnFaceAlgoVersion);
                        captureResult.EnrolNearOnFaceFeature = new Client.Entities.EnrolFaceFeature(bioData.nearOnFaceFeature);
                        captureResult.NearOnFaceDuplicateUUID = CALTANORConverter.GetString(bioData.nearOnFaceDuplicateUUID);
                    }
                }

                // The error text is copied even for a completed capture, so a result can carry
                // both Completed and an error message.
                captureResult.ErrorMessage = CALTANORConverter.GetString(bioData.errorMessage);
                captureResult.RecordVersion = bioData.recordVersion;
                string temperatureData = CALTANORConverter.GetString(bioData.temperature);
                // An empty temperature gives 0; otherwise the text is parsed with the invariant
                // culture, so "36.5" yields 36.5 even where the local decimal separator is a
                // comma.
                captureResult.Temperature = string.IsNullOrEmpty(temperatureData) ? 0 : (float)Convert.ToDouble(temperatureData, CultureInfo.InvariantCulture);
                captureResult.TemperatureAlarm = CALTANORConverter.GetString(bioData.temperature_alarm);
                captureResult.MaskDetection = CALTANORConverter.GetString(bioData.mask_alarm);
                captureResult.Completed = true;

                args.CaptureData = captureResult;
            }

            // Cleared on every path, including failed or empty results, and before the handlers
            // run, so handlers already see IsRunning as false.
            _isBusy = false;

            // The capture result is delivered on the thread that called this method.
            if (onCaptureCompleted != null)
            {
                onCaptureCompleted(args);
            }
        }

        /// <summary>
        /// Handles the second record version: eye images and templates arrive as base64, while the
        /// iris-off-face and the four face images arrive as native buffers with explicit sizes.
        /// </summary>
        public void ReceivedBioDataVer2(BIOMETRIC_DATA_VER2_COLLECTION bioDatas)
        {
            if (TimeoutThread != null)
            {
                IsRunTimeout = false;
                TimeoutThread = null;
            }

            CaptureCompletedEventArgs args = new CaptureCompletedEventArgs();
            var captureResult = new Client.Entities.CaptureCompleted();

            // The same gate as version 1: a non-OK status or an empty collection still raises the
            // event, without capture data.
            if (bioDatas.StatusCode == UMXResult.UMXC_HTTP_RESP_OK && bioDatas.Count != 0)
            {
                BIOMETRIC_DATA_VER2 bioData = bioDatas.bio_datas[0];

                //Set EncounterID, Timestamp, SerialNumber
                captureResult.EncounterId = CALTANORConverter.GetString(bioData.encounterId);
                captureResult.Timestamp = DateTime.Parse(CALTANORConverter.GetString(bioData.timestamp), null, DateTimeStyles.RoundtripKind);
                captureResult.SerialNumber = CALTANORConverter.GetString(bioData.serialNumber);

                //Set left iris parameter
                string left_iris_b64 = CALTANORConverter.GetString(bioData.leftEye);
                if (!string.IsNullOrEmpty(left_iris_b64))
                {
                    var leftImgByteArray = CALTANORConverter.GetByteFromBase64(left_iris_b64, false, this.VerticalFlip);
                    if (RawData)
                        captureResult.LeftEye8bitBmpByteArray = leftImgByteArray;
                    if (ImageData)
                        captureResult.LeftEye = CALTANORConverter.GetImage(leftImgByteArray);
                    captureResult.LeftEyeImageQualityMetrics = new Client.Entities.ImageQualityMetrics(bioData.leftEyeUsableIrisArea, bioData.leftEyeQualityScore, bioData.leftEyeQualityOk.Value);
                    captureResult.LeftEyeDuplicateUUID = CALTANORConverter.GetString(bioData.leftEyeDuplicateUUID);
                }

                //Set right iris parameter
                string right_iris_b64 = CALTANORConverter.GetString(bioData.rightEye);
                if (!string.IsNullOrEmpty(right_iris_b64))
                {
                    var rightImgByteArray = CALTANORConverter.GetByteFromBase64(right_iris_b64, false, this.VerticalFlip);
                    if (RawData)
                        captureResult.RightEye8bitBmpByteArray = rightImgByteArray;
                    if (ImageData)
                        captureResult.RightEye = CALTANORConverter.GetImage(rightImgByteArray);
                    captureResult.RightEyeImageQualityMetrics = new Client.Entities.ImageQualityMetrics(bioData.rightEyeUsableIrisArea, bioData.rightEyeQualityScore, bioData.rightEyeQualityOk.Value);
                    captureResult.RightEyeDuplicateUUID = CALTANORConverter.GetString(bioData.rightEyeDuplicateUUID);
                }

                //Set enrol iris template
                captureResult.EnrolTemplate = new EnrolTemplate(CALTANORConverter.GetByteFromBase64(CALTANORConverter.GetString(bioData.leftEyeEnrolTemplate), false, false), CALTANORConverter.GetByteFromBase64(CALTANORConverter.GetString(bioData.rightEyeEnrolTemplate), false, false));

                //Set iris off face image
                if (bioData.irisOffFace_raw_size > 0)
                {
                    // Each raw buffer is copied into a managed array of exactly the reported size
                    // before any conversion.
                    byte[] img_8bit = new byte[bioData.irisOffFace_raw_size];
                    Marshal.Copy(bioData.irisOffFace_raw, img_8bit, 0, bioData.irisOffFace_raw_size);
                    // The array is passed by ref, so the conversion may replace it with a
                    // different array; the flip then runs on that result, so conversion always
                    // comes before flipping.
                    if (YUVSub2Mode)
                        CALTANORConverter.CheckYUVSub2AndGenerateBmp(ref img_8bit);
                    if (this.VerticalFlip)
                        CALTANORConverter.VerticalFlip(ref img_8bit);

                    if (RawData)
                        captureResult.IrisOffFace24bitBmpByteArray = img_8bit;
                    if (ImageData)
                        captureResult.IrisOffFace = CALTANORConverter.GetImage(img_8bit);
                }

                // A face image is handled only when its raw size is above zero; when it is zero
                // its features and duplicate id are left unset as well.
                if (bioData.farOffFace_raw_size > 0)
                {
                    byte[] far_off_face_8bit = new byte[bioData.farOffFace_raw_size];
                    Marshal.Copy(bioData.farOffFace_raw, far_off_face_8bit, 0, bioData.farOffFace_raw_size);
                    // In this version FaceYUVSub2Mode governs all four face buffers, the on-face
                    // ones included, while version 1 decodes the on-face images without
                    // sub-sampling.
                    if (FaceYUVSub2Mode)
                        CALTANORConverter.CheckYUVSub2AndGenerateBmp(ref far_off_face_8bit);
                    if (this.VerticalFlip)
                        CALTANORConverter.VerticalFlip(ref far_off_face_8bit);

                    if (RawData)
                        captureResult.FarOffFace24bitBmpByteArray = far_off_face_8bit;
                    if (ImageData)
                        captureResult.FarOffFace = CALTANORConverter.GetImage(far_off_face_8bit);
                    captureResult.FarOffFaceFeatureInfo = new Client.Entities.FaceFeatureInfo(bioData.farOffFaceEyeWidth, bioData.farOffFaceFeatureSize, bioData.farOffFaceFrontalScore, bioData.farOffFaceLeftEyeX, bioData.farOffFaceRightEyeX, bioData.farOffFaceRoll, bioData.farOffFaceScore, bioData.farOffFaceLEDState, bioData.farOffFaceAlgoVersion);
                    captureResult.EnrolFarOffFaceFeature = new Client.Entities.EnrolFaceFeature(bioData.farOffFaceFeature);
                    captureResult.FarOffFaceDuplicateUUID = CALTANORConverter.GetString(bioData.farOffFaceDuplicateUUID);
                }

                if (bioData.farOnFace_raw_size > 0)
                {
                    byte[] far_on_face_8bit = new byte[bioData.farOnFace_raw_size];
                    Marshal.Copy(bioData.farOnFace_raw, far_on_face_8bit, 0, bioData.farOnFace_raw_size);
                    if (FaceYUVSub2Mode)
                        CALTANORConverter.CheckYUVSub2AndGenerateBmp(ref far_on_face_8bit);
                    if (this.VerticalFlip)
                        CALTANORConverter.VerticalFlip(ref far_on_face_8bit);

                    if (RawData)
                        captureResult.FarOnFace8bitBmpByteArray = far_on_face_8bit;
                    if (ImageData)
                        captureResult.FarOnFace = CALTANORConverter.GetImage(far_on_face_8bit);
                    captureResult.FarOnFaceFeatureInfo = new Client.Entities.FaceFeatureInfo(bioData.farOnFaceEyeWidth, bioData.farOnFaceFeatureSize, bioData.farOnFaceFrontalScore, bioData.farOnFaceLeftEyeX, bioData.farOnFaceRightEyeX, bioData.farOnFaceRoll, bioData.farOnFaceScore, bioData.farOnFaceLEDState, bioData.farOnFaceAlgoVersion);
                    captureResult.EnrolFarOnFaceFeature = new Client.Entities.EnrolFaceFeature(bioData.farOnFaceFeature);
                    captureResult.FarOnFaceDuplicateUUID = CALTANORConverter.GetString(bioData.farOnFaceDuplicateUUID);
                }

                if (bioData.nearOffFace_raw_size > 0)
                {
                    byte[] near_off_face_8bit = new byte[bioData.nearOffFace_raw_size];
                    Marshal.Copy(bioData.nearOffFace_raw, near_off_face_8bit, 0, bioData.nearOffFace_raw_size);
                    if (FaceYUVSub2Mode)
                        CALTANORConverter.CheckYUVSub2AndGenerateBmp(ref near_off_face_8bit);
                    if (this.VerticalFlip)
                        CALTANORConverter.VerticalFlip(ref near_off_face_8bit);

                    if (RawData)
                        captureResult.NearOffFace24bitBmpByteArray = near_off_face_8bit;
                    if (ImageData)
                        captureResult.NearOffFace = CALTANORConverter.GetImage(near_off_face_8bit);
                    captureResult.NearOffFaceFeatureInfo = new Client.Entities.FaceFeatureInfo(bioData.nearOffFaceEyeWidth, bioData.nearOffFaceFeatureSize, bioData.nearOffFaceFrontalScore, bioData.nearOffFaceLeftEyeX, bioData.nearOffFaceRightEyeX, bioData.nearOffFaceRoll, bioData.nearOffFaceScore, bioData.nearOffFaceLEDState, bioData.nearOffFaceAlgoVersion);
                    captureResult.EnrolNearOffFaceFeature = new Client.Entities.EnrolFaceFeature(bioData.nearOffFaceFeature);
                    captureResult.NearOffFaceDuplicateUUID = CALTANORConverter.GetString(bioData.nearOffFaceDuplicateUUID);
                }

                if (bioData.nearOnFace_raw_size > 0)
                {
                    byte[] near_on_face_8bit = new byte[bioData.nearOnFace_raw_size];
                    Marshal.Copy(bioData.nearOnFace_raw, near_on_face_8bit, 0, bioData.nearOnFace_raw_size);
                    if (FaceYUVSub2Mode)
                        CALTANORConverter.CheckYUVSub2AndGenerateBmp(ref near_on_face_8bit);
                    if (this.VerticalFlip)
                        CALTANORConverter.VerticalFlip(ref near_on_face_8bit);

                    if (RawData)
                        captureResult.NearOnFace8bitBmpByteArray = near_on_face_8bit;
                    if (ImageData)
                        captureResult.NearOnFace = CALTANORConverter.GetImage(near_on_face_8bit);
                    captureResult.NearOnFaceFeatureInfo = new Client.Entities.FaceFeatureInfo(bioData.nearOnFaceEyeWidth, bioData.nearOnFaceFeatureSize, bioData.nearOnFaceFrontalScore, bioData.nearOnFaceLeftEyeX, bioData.nearOnFaceRightEyeX, bioData.nearOnFaceRoll, bioData.nearOnFaceScore, bioData.nearOnFaceLEDState, bioData.nearOnFaceAlgoVersion);
                    captureResult.EnrolNearOnFaceFeature = new Client.Entities.EnrolFaceFeature(bioData.nearOnFaceFeature);
                    captureResult.NearOnFaceDuplicateUUID = CALTANORConverter.GetString(bioData.nearOnFaceDuplicateUUID);
                }

                captureResult.ErrorMessage = CALTANORConverter.GetString(bioData.errorMessage);
                captureResult.RecordVersion = bioData.recordVersion;
                // The server matching key exists from this version on; version 1 never sets it.
                captureResult.ServerMatchingKey = CALTANORConverter.GetString(bioData.smKey);
                string temperatureData = CALTANORConverter.GetString(bioData.temperature);
                captureResult.Temperature = string.IsNullOrEmpty(temperatureData) ? 0 : (float)Convert.ToDouble(temperatureData, CultureInfo.InvariantCulture);
                captureResult.TemperatureAlarm = CALTANORConverter.GetString(bioData.temperature_alarm);
                captureResult.MaskDetection = CALTANORConverter.GetString(bioData.mask_alarm);
                captureResult.Completed = true;

                args.CaptureData = captureResult;
            }

            // As in version 1, busy is cleared on every path before the handlers run.
            _isBusy = false;

            if (onCaptureCompleted != null)
            {
                onCaptureCompleted(args);
            }
        }

        /// <summary>
        /// Handles the third record version, which carries eye images, templates and diameters but
        /// no face images, so none of the face fields are set.
        /// </summary>
        public void ReceivedBioDataVer3(BIOMETRIC_DATA_VER3_COLLECTION bioDatas)
        {
            if (TimeoutThread != null)
            {
                IsRunTimeout = false;
                TimeoutThread = null;
            }

            CaptureCompletedEventArgs args = new CaptureCompletedEventArgs();
            var captureResult = new Client.Entities.CaptureCompleted();

            if (bioDatas.StatusCode == UMXResult.UMXC_HTTP_RESP_OK && bioDatas.Count != 0)
            {
                // Only the first record is decoded, as in the other versions.
                BIOMETRIC_DATA_VER3 bioData = bioDatas.bio_datas[0];

                //Set EncounterID, Timestamp, SerialNumber
                captureResult.EncounterId = CALTANORConverter.GetString(bioData.encounterId);
                captureResult.Timestamp = DateTime.Parse(CALTANORConverter.GetString(bioData.timestamp), null, DateTimeStyles.RoundtripKind);
                captureResult.SerialNumber = CALTANORConverter.GetString(bioData.serialNumber);

                //Set left iris parameter
                string left_iris_b64 = CALTANORConverter.GetString(bioData.leftEye);
                if (!string.IsNullOrEmpty(left_iris_b64))
                {
                    var leftImgByteArray = CALTANORConverter.GetByteFromBase64(left_iris_b64, false, this.VerticalFlip);
                    if (RawData)
                        captureResult.LeftEye8bitBmpByteArray = leftImgByteArray;
                    if (ImageData)
                        captureResult.LeftEye = CALTANORConverter.GetImage(leftImgByteArray);
                    captureResult.LeftEyeImageQualityMetrics = new Client.Entities.ImageQualityMetrics(bioData.leftEyeUsableIrisArea, bioData.leftEyeQualityScore, bioData.leftEyeQualityOk.Value);
                    captureResult.LeftEyeDuplicateUUID = CALTANORConverter.GetString(bioData.leftEyeDuplicateUUID);
                }

                //Set right iris parameter
                string right_iris_b64 = CALTANORConverter.GetString(bioData.rightEye);
                if (!string.IsNullOrEmpty(right_iris_b64))
                {
                    var rightImgByteArray = CALTANORConverter.GetByteFromBase64(right_iris_b64, false, this.VerticalFlip);
                    if (RawData)
                        captureResult.RightEye8bitBmpByteArray = rightImgByteArray;
                    if (ImageData)
                        captureResult.RightEye = CALTANORConverter.GetImage(rightImgByteArray);
                    captureResult.RightEyeImageQualityMetrics = new Client.Entities.ImageQualityMetrics(bioData.rightEyeUsableIrisArea, bioData.rightEyeQualityScore, bioData.rightEyeQualityOk.Value);
                    captureResult.RightEyeDuplicateUUID = CALTANORConverter.GetString(bioData.rightEyeDuplicateUUID);
                }

                //Set enrol iris template
                captureResult.EnrolTemplate = new EnrolTemplate(CALTANORConverter.GetByteFromBase64(CALTANORConverter.GetString(bioData.leftEyeEnrolTemplate), false, false), CALTANORConverter.GetByteFromBase64(CALTANORConverter.GetString(bioData.rightEyeEnrolTemplate), false, false));


                // The same trailer fields as version 2, followed by the pupil and iris diameters.
                captureResult.ErrorMessage = CALTANORConverter.GetString(bioData.errorMessage);
                captureResult.RecordVersion = bioData.recordVersion;
                captureResult.ServerMatchingKey = CALTANORConverter.GetString(bioData.smKey);
                string temperatureData = CALTANORConverter.GetString(bioData.temperature);
                captureResult.Temperature = string.IsNullOrEmpty(temperatureData) ? 0 : (float)Convert.ToDouble(temperatureData, CultureInfo.InvariantCulture);
                captureResult.TemperatureAlarm = CALTANORConverter.GetString(bioData.temperature_alarm);
                captureResult.MaskDetection = CALTANORConverter.GetString(bioData.mask_alarm);
                // A new DiameterInfo is created for every completed capture, with the four values
                // copied unchanged from the record.
                captureResult.Diameter = new Client.Entities.DiameterInfo();
                captureResult.Diameter.LeftIris = bioData.leftIrisDiameter;
                captureResult.Diameter.LeftPupil = bioData.leftPupilDiameter;
                captureResult.Diameter.RightIris = bioData.rightIrisDiameter;
                captureResult.Diameter.RightPupil = bioData.rightPupilDiameter;

                captureResult.Completed = true;

                args.CaptureData = captureResult;
            }

            // Cleared on every path, so a late or empty result still ends the busy state.
            _isBusy = false;

            if (onCaptureCompleted != null)
            {
                onCaptureCompleted(args);
            }
        }

        /// <summary>
        /// Builds a subject record with fixed defaults around the given id, name and templates; the
        /// name goes into lastName and firstName stays empty.
        /// </summary>
        private SUBJECT_DATA ConvertToSubjectData(EnrolTemplate irisTemplate, string uuid, string name)
        {
            SUBJECT_DATA subjectData = new SUBJECT_DATA();

            //Pass to subject data
            subjectData.accessAllowed = true;
            // Wiegand fields are set to -1 and the remaining text fields to empty strings, so only
            // the id, name and templates carry caller data.
            subjectData.userUUID = uuid;
            subjectData.firstName = "";
            subjectData.lastName = name;
            subjectData.recordVersion = 1;
            subjectData.wiegandFacility = -1;
            subjectData.wiegandSite = -1;
            subjectData.wiegandCode = -1;
            subjectData.wiegandCustom = "";
            subjectData.matchUntil = "";
            // Both template buffers are fixed at 4097 bytes and start zeroed; a shorter template
            // fills the front and leaves the rest zero, while a longer one makes BlockCopy throw.
            subjectData.leftTemplate = new byte[4097];
            subjectData.rightTemplate = new byte[4097];

            //Check to enrol only one template (only left or right eye)
            if (irisTemplate != null)
            {
                // Either eye may be missing, in which case that buffer stays all zero, which
                // allows enrolling with a single eye; a null template leaves both zero.
                if (irisTemplate.LeftEyeTemplate != null)
                    System.Buffer.BlockCopy(irisTemplate.LeftEyeTemplate, 0, subjectData.leftTemplate, 0, irisTemplate.LeftEyeTemplate.Length);
                if (irisTemplate.RightEyeTemplate != null)
                    System.Buffer.BlockCopy(irisTemplate.RightEyeTemplate, 0, subjectData.rightTemplate, 0, irisTemplate.RightEyeTemplate.Length);
            }

            //Left and right image path set to empty
            subjectData.leftImagePath = "";
            subjectData.rightImagePath = "";

            subjectData.insertTime = "";
            subjectData.updateTime = "";
            // The default GUID text is 36 characters and Remove(33) keeps the first 33, dropping
            // the last three hex digits; MatchTemplate overwrites this when it gets a sequence id.
            subjectData.seqUID = System.Guid.NewGuid().ToString().Remove(33);

            return subjectData;
        }

        /// <summary>
        /// Runs on its own thread and counts whole seconds until the limit passes, then stops the
        /// capture and raises the timeout event, unless it is cancelled first.
        /// </summary>
        private void Thread_TimeOutEvent(object timeout)
        {
            int counter = 0;
            // The boxed argument must be an int, which StartCapture guarantees by passing its int
            // timeout.
            int timeout_time = (int)timeout;

            // Cancellation is by flag or by replacing TimeoutThread; either ends the loop at the
            // next check, which comes at most one sleep later.
            while(IsRunTimeout && TimeoutThread == Thread.CurrentThread)
            {
                // Strictly greater: with a timeout of 3 the counter is checked at 0, 1, 2 and 3
                // without firing and the timeout fires at 4, after four one-second sleeps.
                if ((counter) > timeout_time)
                {
                    // Stop errors are swallowed so the timeout event is still raised even when the
                    // camera could not be stopped.
                    try { StopCapture(); } catch (Exception) { }

                    // Raised on this worker thread; StopCapture has already cleared TimeoutThread,
                    // so no further check is made before returning.
                    if (onCaptureTimedOut != null)
                        onCaptureTimedOut();
                    return;
                }

                counter++;
                // The counter rises once per sleep, so the resolution is one second and the real
                // wait can drift above the nominal count.
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Copies the native configuration into the entity class, decoding its text buffers;
        /// StartCapture and StopCapture use only the Mode field.
        /// </summary>
        AlraTo.Client.Entities.CameraConfiguration ConvertCameraConfigToClass(CAMERA_CONFIGURATION data)
        {
            var config = new AlraTo.Client.Entities.CameraConfiguration()
            {
                ID = data.id,
                SerialNumber = CALTANORConverter.GetString(data.serialNum),
                Mode = CALTANORConverter.GetString(data.cameraMode),
                AudioEnabled = data.audioEnabled,
                Success = data.success,
                Status = CALTANORConverter.GetString(data.status)
            };
            return config;
        }

        /// <summary>
        /// Requires the lock check to pass before sending the time text.
        /// </summary>
        public void SetDeviceTime(string time)
        {
            CheckLockState();

            // The time string is passed to the device as it is, with no parsing or formatting
            // here.
            int result = UMXPrevLib.umxc_setDeviceTime(PrevHandle, IPAddress, LockUID, time);

            _lockingConnection.HandleException(result);
        }

        /// <summary>
        /// Adds nothing to the base teardown; a pending timeout thread is not cancelled here.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
        }
    }
}

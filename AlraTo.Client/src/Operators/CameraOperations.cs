/*
 * Sends camera, power, clock and preview requests to the device through a shared
 * DeviceLockingConnection. Each public member first runs CheckConnection, then calls the
 * connection's Client and passes the connection's current LockUID. Each response is judged by its
 * Success flag and exact Status text. Recognised failure statuses are thrown as
 * DeviceInvalidOperationException inside the same try block, so they reach the connection's
 * HandleException like any other failure. Outgoing templates and face features are base64-encoded
 * into packet objects, and incoming preview images are decoded from base64 into Image objects.
 * Members that return a value fall back to null or false when HandleException returns instead of
 * throwing.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.ServiceModel.Channels;
using System.Drawing;
using AlraTo.Client.Packets;
using AlraTo.Client.Exceptions;
using AlraTo.Client.Entities;


namespace AlraTo.Client.Operators
{
    class CameraOperations : OperationsBase
    {
        /// <summary>
        /// Public switch passed with FaceYUVSub2Mode as the last two StartCamera arguments. Both
        /// are read on each Start call, so a change applies only to cameras started afterwards.
        /// </summary>
        public bool YUVSub2Mode = true;
        public bool FaceYUVSub2Mode = true;

        /// <summary>
        /// Keeps the shared connection. Every call made by this object uses its Client and LockUID,
        /// so the connection's lock and transport state govern all operations here.
        /// </summary>
        public CameraOperations(DeviceLockingConnection emaLockingConnection)
        {
            _umxLockingConnection = emaLockingConnection;
        }

        /// <summary>
        /// Start Device camera to work in Eye Camera and Face Camera controlled mode.
        /// </summary>
        /// <param name="faceMode">
        /// if faceMode == false Eye Camera controlled mode.
        /// if faceMode == true  Face Camera controlled mode.
        /// </param>
        /// <param name="glassesMode">
        /// glassMode: Camera working mode - glasses mode
        /// if glassesMode == false Normal working mode
        /// if glassesMode == true  Glasses mode 
        /// </param>
        /// <param name="bothEyeMode">
        /// bothEyeMode: Camera capture work mode - left + right eye
        /// if bothEyeMode == false only one eye captured
        /// if bothEyeMode == true both eye captured 
        /// </param>
        /// <param name="eitherEyeMode">
        /// eitherEyeMode: Camera operation Work mode - Only single iris
        /// if eitherEyeMode == false not only single iris
        /// if eitherEyeMode == true only single iris mode
        /// </param>
        /// <param name="streamingMode">
        /// Reserved for future use
        /// reserved
        /// </param>
        /// <param name="recogMode">
        /// Camera Mode Setting
        /// If Recog mode is false Enrolment mode
        /// If Recog mode is true Recognition mode
        /// </param>
        /// 
        public void Start(bool faceMode, bool glassesMode, bool bothEyeMode, bool eitherEyeMode, bool streamingMode, bool recogMode)
        {
            // The two statuses below are thrown inside this try, so the caller sees
            // HandleException's outcome, not the bare DeviceInvalidOperationException.
            try
            {
                CheckConnection();

                // The six caller flags are forwarded in order, followed by the two public
                // subsampling fields.
                CameraControlResponseData rs = _umxLockingConnection.Client.StartCamera(_umxLockingConnection.LockUID, faceMode, glassesMode, bothEyeMode, eitherEyeMode, streamingMode, recogMode, YUVSub2Mode, FaceYUVSub2Mode);
                // Only these two statuses are treated as errors. An unsuccessful response with any
                // other Status text makes Start return normally.
                if (rs.Success == false && rs.Status == "Already started")
                {
                    throw new DeviceInvalidOperationException("Error starting camera. Already started.");
                }
                else if (rs.Success == false && rs.Status == "DB is full")
                {
                    throw new DeviceInvalidOperationException("Error starting camera. DB is full.");
                }

            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }

        }


        /// <summary>
        /// Builds the subject record that MatchTemplate sends. The name goes into LastName and
        /// FirstName is left empty. The three Wiegand numbers are set to -1, the custom Wiegand
        /// value and MatchUntil are set to empty, RecordVersion is 0 and AccessAllowed is true.
        /// </summary>
        private SubjectData ConvertToSubjectData(EnrolTemplate irisTemplate, String uuid, String name)
        {
            SubjectData subjectData = new SubjectData();
            subjectData.UserUUID = uuid;
            subjectData.RecordVersion = 0;
            subjectData.FirstName = "";
            subjectData.LastName = name;
            subjectData.WiegandFacility = -1;
            subjectData.WiegandSite = -1;
            subjectData.WiegandCode = -1;
            subjectData.WiegandCustom = "";
            // A null template, or a null side within it, leaves that eye's template unset. Each
            // present side is base64-encoded; for example, a 3-byte template becomes a 4-character
            // string.
            if (irisTemplate != null)
            {
                if (irisTemplate.LeftEyeTemplate != null)
                {
                    subjectData.LeftEyeTemplate = Convert.ToBase64String(irisTemplate.LeftEyeTemplate);
                }
                if (irisTemplate.RightEyeTemplate != null)
                {
                    subjectData.RightEyeTemplate = Convert.ToBase64String(irisTemplate.RightEyeTemplate);
                }
            }

            subjectData.MatchUntil = "";
            subjectData.AccessAllowed = true;

            return subjectData;
        }

        /// <summary>
        /// Sends the converted subject together with seqUid. Only the statuses listed below raise
        /// errors; any other unsuccessful status returns normally.
        /// </summary>
        public void MatchTemplate(EnrolTemplate irisTemplate, String uuid, String name, String seqUid)
        {
            try
            {
                CheckConnection();

                // ConvertToSubjectData runs inside the try, so a failure while building the
                // subject is also routed to HandleException.
                CameraControlResponseData rs = _umxLockingConnection.Client.MatchTemplate(_umxLockingConnection.LockUID, seqUid, ConvertToSubjectData(irisTemplate, uuid, name));
                if (rs.Success == false && rs.Status == "Not launcher mode")
                {
                    throw new DeviceInvalidOperationException("Error match template. Not launcher mode.");
                }
                else if (rs.Success == false && rs.Status == "blah blah")
                {
                    throw new DeviceInvalidOperationException("Error match template. blah blah.");
                }
                else if (rs.Success == false && rs.Status == "blah blah 2")
                {
                    throw new DeviceInvalidOperationException("Error match template. blah blah 2.");
                }

            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }

        }

        /// <summary>
        /// Unlike Start, which accepts anything except two named statuses, this method treats every
        /// response that is not both successful and "Started" as a failure.
        /// </summary>
        public void StartFace(Face bigOffFace, bool returnMotorToInitialPosition = true)
        {
            try
            {
                CheckConnection();

                // The Face is converted before the request is sent. A null face therefore throws
                // inside ConvertFace and goes to HandleException without contacting the device.
                CameraControlResponseData resp = _umxLockingConnection.Client.StartFaceCamera(_umxLockingConnection.LockUID, ConvertFace(bigOffFace));
                if (resp.Success != true || resp.Status != "Started")
                {
                    throw new DeviceInvalidOperationException("Error starting camera.");
                }
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
        }


        /// <summary>
        /// No response is inspected; only an exception from the call reaches HandleException.
        /// </summary>
        public void PowerOff()
        {
            try
            {
                CheckConnection();

                _umxLockingConnection.Client.PowerOff(_umxLockingConnection.LockUID);
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
        }

        public void Reboot()
        {
            try
            {
                CheckConnection();
                // As with PowerOff, only an exception counts as failure here.
                _umxLockingConnection.Client.Reboot(_umxLockingConnection.LockUID);
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
        }

        /// <summary>
        /// The date string is forwarded without parsing or validation.
        /// </summary>
        public void SetDeviceTime(String date)
        {
            try
            {
                CheckConnection();
                _umxLockingConnection.Client.SetDeviceTime(_umxLockingConnection.LockUID, date);
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
        }

        /// <summary>
        /// Copies the face metrics and optional feature into the packet that StartFaceCamera
        /// expects. Unlike FaceOperations' converter, this one does not copy FaceLEDState or
        /// FaceAlgoVersion.
        /// </summary>
        private FaceData ConvertFace(Face face)
        {
            FaceData faceData = new FaceData();
            faceData.UserUUID = face.UserID;
            faceData.SubId = face.SubId;
            faceData.FaceEyeWidth = face.FaceEyeWidth;
            faceData.FaceFeatureSize = face.FaceFeatureSize;
            faceData.FaceFrontalScore = face.FaceFrontalScore;
            faceData.FaceLeftEyeX = face.FaceLeftEyeX;
            faceData.FaceRightEyeX = face.FaceRightEyeX;
            faceData.FaceRoll = face.FaceRoll;
            faceData.FaceScore = face.FaceScore;
            // The feature is encoded only when both the EnrolFaceFeature wrapper and its byte
            // array exist; otherwise FaceFeature keeps its default value.
            if (face.EnrolFaceFeature != null && face.EnrolFaceFeature.FaceFeature != null)
            {
                faceData.FaceFeature = Convert.ToBase64String(face.EnrolFaceFeature.FaceFeature);
            }
            return faceData;
        }

        /// <summary>
        /// Success requires Status to be exactly "Stopped camera". Any other text, even with
        /// Success true, raises DeviceInvalidOperationException.
        /// </summary>
        public void Stop()
        {
            try
            {
                CheckConnection();


                CameraControlResponseData rs = _umxLockingConnection.Client.StopCamera(_umxLockingConnection.LockUID);
                if (rs.Success != true || rs.Status != "Stopped camera")
                {
                    throw new DeviceInvalidOperationException("Error stopping camera.");
                }
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
        }

        /// <summary>
        /// Capture the wide view image at once.
        /// This function is to make sure that the iris insertion guide is working properly. 
        /// The wide view image should be checked for correct device insertion.
        /// </summary>
        /// <returns>
        /// If eye camera system's snaps are ready to start return true, otherwise return false.
        /// </returns>
        public bool CaptureWideView()
        {
            try
            {
                CheckConnection();

                CameraControlResponseData responseData = _umxLockingConnection.Client.CaptureWideViewImage(_umxLockingConnection.LockUID);

                // Returns true only when the call succeeds and the status is "Started capture".
                if (responseData.Status == "Started capture" && responseData.Success == true)
                {
                    return true;
                }

                // A reply that fails the check above is reported as false, not as an exception.
                return false;
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }

            // Reached only when HandleException returns after a failure instead of throwing.
            return false;
        }

        /// <summary>
        /// Asks the device on every read; nothing is cached. The value is true only for Success
        /// with Status "Started", and false after a handled failure.
        /// </summary>
        public Boolean Started
        {
            get
            {
                try
                {
                    CheckConnection();

                    CameraControlResponseData rs = _umxLockingConnection.Client.GetCameraControlStatus(_umxLockingConnection.LockUID);

                    if (rs.Success == true && rs.Status == "Started")
                        return true;

                    return false;
                }
                catch (Exception e)
                {
                    _umxLockingConnection.HandleException(e);
                }
                return false;
            }
        }

        /// <summary>
        /// Returns null when the device sends no data, or when a failure occurs before resp is
        /// created. Otherwise it returns a Preview built from the response.
        /// </summary>
        public Preview GetPreviewData()
        {
            Preview resp = null;
            try
            {
                
                CheckConnection();

                PreviewResponseData @ref = _umxLockingConnection.Client.GetPreviewData(_umxLockingConnection.LockUID);
                if (@ref != null)
                {
                    resp = new Preview();
                    // An empty string skips decoding and leaves that image unset. If decoding
                    // fails part way through, resp is already assigned, so a returning
                    // HandleException leaves the method returning a partly filled Preview.
                    if (@ref.LeftEye.Length != 0)
                    {
                        MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(@ref.LeftEye));
                        {
                            resp.LeftEye = Image.FromStream(memoryStream);
                        }
                    }
                    if (@ref.RightEye.Length != 0)
                    {
                        MemoryStream memoryStream2 = new MemoryStream(Convert.FromBase64String(@ref.RightEye));
                        {
                            resp.RightEye = Image.FromStream(memoryStream2);
                        }
                    }
                    if (@ref.FaceImage.Length != 0)
                    {
                        // The face image is kept both as its original base64 text and as a decoded
                        // Image. The eye images are kept only as Images.
                        resp.FaceImageBase64 = @ref.FaceImage;
                        MemoryStream memoryStream2 = new MemoryStream(Convert.FromBase64String(@ref.FaceImage));
                        {
                            resp.FaceImage = Image.FromStream(memoryStream2);
                        }
                    }
                    // These measurements are copied even when no image was present in the
                    // response.
                    resp.AvgDistance = @ref.AvgDistance;
                    resp.LeftBoundary = @ref.LeftBoundary;
                    resp.RightBoundary = @ref.RightBoundary;
                    resp.LeftIrisCenterX = @ref.LeftIrisCenterX;
                    resp.RightIrisCenterX = @ref.RightIrisCenterX;
                    resp.LeftIrisCenterY = @ref.LeftIrisCenterY;
                    resp.RightIrisCenterY = @ref.RightIrisCenterY;
                    resp.LeftEyeCenterX = @ref.LeftEyeCenterX;
                    resp.RightEyeCenterX = @ref.RightEyeCenterX;
                    resp.LeftEyeCenterY = @ref.LeftEyeCenterY;
                    resp.RightEyeCenterY = @ref.RightEyeCenterY;
                    resp.LeftIrisRadius = @ref.LeftIrisRadius;
                    resp.RightIrisRadius = @ref.RightIrisRadius;
                    resp.LeftDistance = @ref.LeftDistance;
                    resp.RightDistance = @ref.RightDistance;
                    resp.Message = @ref.Message;
                    resp.SwitchFlag = @ref.SwitchFlag;
                    resp.IndicatorColor = @ref.IndicatorColor;
                }
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
            return resp;
        }


        /// <summary>
        /// No response is inspected; only an exception signals failure.
        /// </summary>
        public void DeleteAllSelectedFacePreviewData()
        {
            try
            {
                CheckConnection();

                _umxLockingConnection.Client.DeleteAllSelectedFacePreviewData(_umxLockingConnection.LockUID);
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
        }

        /// <summary>
        /// Returns null when the device sends no data. Empty strings leave the matching image
        /// unset.
        /// </summary>
        public SelectedFaceCapture GetSelectedFacePreviewData()
        {
            SelectedFaceCapture resp = null;
            try
            {
                CheckConnection();

                SelectedFacePreviewResponseData rsp = _umxLockingConnection.Client.GetSelectedFacePreviewData(_umxLockingConnection.LockUID);
                if (rsp != null)
                {
                    resp = new SelectedFaceCapture();
                    if (rsp.FaceOff.Length != 0)
                    {
                        // FaceOff is decoded twice: once into the kept raw byte array and once
                        // into the stream behind the Image. FaceOn is kept only as an Image.
                        resp.FaceOff24bitBmpByteArray = Convert.FromBase64String(rsp.FaceOff);
                        MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(rsp.FaceOff));
                        {
                            resp.FaceOff = Image.FromStream(memoryStream);
                        }
                    }
                    if (rsp.FaceOn.Length != 0)
                    {
                        MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(rsp.FaceOn));
                        {
                            resp.FaceOn = Image.FromStream(memoryStream);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }

            return resp;
        }
    }
}

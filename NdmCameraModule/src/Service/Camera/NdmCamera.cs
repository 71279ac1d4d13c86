/*
 * Wraps one camera device as an ICamera that streams its frames into a face biometric client and
 * reports template extraction results. The constructor binds a client to the camera, creates a
 * face view that relays preview and result events back through this object, and sets up a
 * background worker whose work is the capture loop. StartCapture applies engine parameters and the
 * camera format, then runs that loop. The loop feeds each frame into a streaming create-template
 * task, but only while SetExtraction has turned extraction on and the pause since the last
 * template has passed. StopCapture clears the capture flag, cancels the client and the worker, and
 * waits up to one second for the completion handler to signal _resetEvent.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Service.Camera;
using NCheck.Core.Util;
using Neurotec;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Client;
using Neurotec.Collections.ObjectModel;
using Neurotec.Devices;
using Neurotec.Images;
using Neurotec.IO;
using Neurotec.Licensing;
using Neurotec.Media;

using System.Collections.Generic;

namespace NdmCameraModule.Service.Camera
{

    /// <summary>
    /// Each instance is tied to the one NCamera given to the constructor, exposed through the
    /// _camera property.
    /// </summary>
    public class NdmCamera : ICamera
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Runs CaptureFromCamera; its IsBusy state stops StartCamera from launching a second loop
        /// and tells StopCapture whether there is anything to wait for.
        /// </summary>
        private BackgroundWorker _worker;
        /// <summary>
        /// CaptureCompleted sets this when the worker finishes, and StopCapture waits on it for at
        /// most 1000 ms. As an auto-reset event, one wait consumes one signal.
        /// </summary>
        private AutoResetEvent _resetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Minimum gap in seconds between a successful template and the next PerformTask. For
        /// example, a template taken at 10:00:00 means frames up to 10:00:02 are attached to the
        /// face but not processed.
        /// </summary>
        private int _pause_seconds = 2;
        /// <summary>
        /// Starts at construction time, so no extraction can happen during the first two seconds
        /// after the object is created.
        /// </summary>
        private DateTime _templateExtractedTime = DateTime.Now;
        /// <summary>
        /// Loop condition of CaptureFromCamera. StartCapture sets it to true; StopCapture, Dispose
        /// and the loop's finally block set it to false.
        /// </summary>
        private bool _isCapturing;
        private NBiometricClient _client;
        private ICAOLogger _icaoLogger;
        /// <summary>
        /// Copied once from _icaoLogger.CanLog in the constructor. It gates the ICAO client
        /// settings in InitParams and the notification raised when the capture loop ends.
        /// </summary>
        private bool _enableICAO;

        /// <summary>
        /// Given the current detection face by resetCapturing each time the face is replaced.
        /// </summary>
        private NCheckFaceView nFaceView;


        public event EventHandler<CameraEventArgs> OnImagePreview;
        public event EventHandler<BiometricResultEventArgs> OnResultAvailable;
        /// <summary>
        /// Carries a source string and a numeric code. It is raised for SDK exceptions inside the
        /// capture loop, and when the loop ends if ICAO logging is enabled.
        /// </summary>
        public event Action<string, int> NotifyMessage;


        public NdmCamera(NCamera camera, string appName)
        {
            _camera = camera;
            // The client is bound directly to this camera for face capture only, without a device
            // manager.
            _client = new NBiometricClient
            {
                UseDeviceManager = false,
                BiometricTypes = NBiometricType.Face,
                FaceCaptureDevice = camera
            };
            // The view receives this instance so it can call back into the public NFaceView_
            // handlers.
            nFaceView = new NCheckFaceView(this, appName);

            _worker = new BackgroundWorker();
            _worker.DoWork += CaptureFromCamera;
            _worker.WorkerSupportsCancellation = true;
            // The completion handler signals _resetEvent, which is what StopCapture waits for.
            _worker.RunWorkerCompleted += CaptureCompleted;

            _icaoLogger = new ICAOLogger(appName);
            _enableICAO = _icaoLogger.CanLog;

            // Runs after _enableICAO is assigned, so ICAO settings can apply. isCaptureForEnroll
            // is still false here, so enrollment thresholds only take effect when StartCamera
            // calls InitParams again.
            InitParams(_client);
        }
        /// <summary>
        /// Forwards results from the face view to this camera's subscribers, keeping the original
        /// sender.
        /// </summary>
        public void NFaceView_OnResultAvailable(object sender, BiometricResultEventArgs e)
        {
            OnResultAvailable?.Invoke(sender, e);
        }

        public void NFaceView_OnImagePreview(object sender, CameraEventArgs e)
        {
            OnImagePreview?.Invoke(sender, e);
        }

        /// <summary>
        /// Pulls frames while the device reports capturing and raises a preview for each non-null
        /// frame. Any exception ends the loop after a 200 ms pause.
        /// </summary>
        private void PreviewFromCamera(object sender, DoWorkEventArgs e)
        {
            try
            {
                while (_camera.IsCapturing)
                {
                    using (NImage image = _camera.GetFrame())
                    {
                        if (image != null)
                        {
                            var previewArgs = new CameraEventArgs(image.ToBitmap(), Fps);
                            // The bitmap is built synchronously, before the using block disposes
                            // the NImage. The event itself runs on a thread-pool task, so handlers
                            // may run concurrently and out of order.
                            System.Threading.Tasks.Task.Run(() => OnImagePreview?.Invoke(this, previewArgs));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Thread.Sleep(200);
            }
        }

        /// <summary>
        /// Name, HardwareId, CaptureSizes and the capture loop all read the device through this
        /// property on every use.
        /// </summary>
        public NCamera _camera { get; set; }

        public string Name
        {
            get { return _camera.DisplayName; }
        }

        /// <summary>
        /// Frame rate, where -1 marks no limit (see HasFrameLimit). SetCameraFormat reads it to
        /// choose a format, then overwrites it with the rate of the format actually in use.
        /// </summary>
        public int Fps { get; set; }

        /// <summary>
        /// InitParams reads this only when the camera starts, while UpdateResult reads it for every
        /// result to decide whether quality and ISO attributes are added.
        /// </summary>
        public bool isCaptureForEnroll { get; set; }

        public bool FlipHorizontal { get; set; }

        public string CaptureSettingsDescription { get; set; }

        /// <summary>
        /// Requested size. SetCameraFormat matches formats against CaptureWidth and CaptureHeight,
        /// then replaces both with the current format's size.
        /// </summary>
        public int CaptureWidth { get; set; }

        public int CaptureHeight { get; set; }

        /// <summary>
        /// SetCameraFormat stores the current format's MediaSubtype value here.
        /// </summary>
        public int CaptureBitsPerPixel { get; set; }

        public string HardwareId
        {
            get { return GetHardwareId(); }
        }

        public PeripheralType PeripheralType {
            get { return PeripheralType.Camera; }
        }

        /// <summary>
        /// If the device id has exactly two non-empty, equal halves around '|', only one half is
        /// returned; otherwise the id comes back unchanged. For example, "abc|abc" gives "abc",
        /// while "abc|def" and "a|b|c" stay whole. An exception also leaves the full id.
        /// </summary>
        private string GetHardwareId()
        {
            string id = _camera.Id;

            try
            {
                if (_camera.Id.Contains('|'))
                {
                    string[] ids = _camera.Id.Split('|');

                    if (ids.Count() == 2 && !String.IsNullOrEmpty(ids[0]) && !String.IsNullOrEmpty(ids[1]) &&
                        ids[0].Equals(ids[1]))
                    {
                        id = ids[0];
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return id;
        }

        public bool HasFrameLimit
        {
            // -1 is the same marker that CaptureSizes passes as the third value of every entry it
            // builds.
            get { return Fps != -1; }
        }

        public int Rotate { get; set; }

        /// <summary>
        /// Queries the device formats on every read and lists only the video formats. The frame
        /// rate is integer numerator over integer denominator, so 30000/1001 gives 29. A null or
        /// empty format list yields an empty list.
        /// </summary>
        public IList<CaptureSize> CaptureSizes
        {
            get
            {
                List<CaptureSize> captureSizes = new List<CaptureSize>();

                NMediaFormat[] mediaFormats = null;
                mediaFormats = _camera.GetFormats();

                if (mediaFormats != null && mediaFormats.Count() > 0)
                {
                    NVideoFormat.MediaSubtypeToString(mediaFormats[0].MediaSubtype);

                    foreach (NMediaFormat mediaFormat in mediaFormats)
                    {
                        NVideoFormat videoFormat = mediaFormat as NVideoFormat;

                        if (videoFormat != null)
                        {
                            string format = NVideoFormat.MediaSubtypeToString(videoFormat.MediaSubtype);

                            CaptureSize cs = new CaptureSize(
                                (int) videoFormat.Width,
                                (int) videoFormat.Height,
                                -1,
                                (int) videoFormat.FrameRate.Numerator / (int) videoFormat.FrameRate.Denominator,
                                videoFormat.ToString(),
                                format
                                );

                            captureSizes.Add(cs);
                        }
                    }
                }

                return captureSizes;
            }
        }

        #region ICaptureDevice impl

        /// <summary>
        /// Clears the capture flag, then relies on StopCapture to cancel a running worker and wait
        /// for it.
        /// </summary>
        public void Dispose()
        {
            _isCapturing = false;

            StopCapture();
        }

        /// <summary>
        /// The flag is set before the worker starts so the loop's first check passes. The method
        /// returns false only when StartCamera throws, and returns true even when the worker was
        /// already busy and nothing new was started.
        /// </summary>
        public bool StartCapture()
        {
            _isCapturing = true;

            try
            {
                StartCamera();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Only acts when the worker is idle. It reapplies engine parameters, so enrollment and
        /// settings changes take effect, then picks the camera format and launches the loop on a
        /// worker thread. SetCameraFormat runs after InitParams, so its resolution-based
        /// inter-ocular distance and roll base are set last.
        /// </summary>
        private void StartCamera()
        {
            if (!_worker.IsBusy)
            {
                InitParams(_client);
                SetCameraFormat();
                _worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Written under the lock in SetExtraction and read without a lock by the capture loop
        /// before each PerformTask.
        /// </summary>
        bool _isExtracting;

        /// <summary>
        /// Turning extraction on only sets the flag. Turning it off while extracting cancels the
        /// client's current work; the finally block clears the flag even if Cancel throws. A call
        /// that matches the current state does nothing.
        /// </summary>
        public void SetExtraction(bool enable)
        {
            lock (this)
            {
                if (!_isExtracting && enable)
                {
                    bool CLsettind = DeviceSettingsUtils.GetValueAndCovertFor<FacePropertyDetectionModes>(ServiceSettingKey.CLIENT_FACE_LIVENESS_MODE, FacePropertyDetectionModes.NONE).Equals(FacePropertyDetectionModes.NONE);
                    bool CLVendorLiveness = DeviceSettingsUtils.GetValueFor(ServiceSettingKey.CLIENT_FACE_LIVENESS_MODE)?.Value == null && DeviceSettingsUtils.GetValueFor(ServiceSettingKey.FACE_LIVENESS_MODE)?.Value != null;
                    bool VendorLActive = CLVendorLiveness && DeviceSettingsUtils.GetValueAndCovertFor(ServiceSettingKey.FACE_LIVENESS_MODE, "NONE").Equals("NONE");

                    _isExtracting = true;
                }

                if (_isExtracting && !enable)
                {
                    try
                    {
                        // Cancel is called on the client so a task already in progress does not
                        // run on after extraction is switched off.
                        this._client.Cancel();
                        return;
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex);
                        return;
                    }
                    finally
                    {
                        _isExtracting = false;
                    }

                }
            }
        }

        /// <summary>
        /// The flag is cleared first so the loop exits at its next check. If the worker is busy,
        /// the client and the worker are both cancelled, then the call blocks for up to one second
        /// waiting for CaptureCompleted. Any exception is ignored.
        /// </summary>
        public void StopCapture()
        {
            try
            {
                _isCapturing = false;

                if (_worker.IsBusy)
                {
                    _client.Cancel();
                    _worker.CancelAsync();
                    _resetEvent.WaitOne(1000);
                }
            }
            catch (Exception ex)
            {
            }
        }
        private delegate void resetCapturingDelegate();

        /// <summary>
        /// Replaces the subject's only face with a fresh streaming face that still expects more
        /// samples, and points the view at it. Tasks created on _detectionSubject see the new face.
        /// _detectionSubject must already exist, which CaptureFromCamera ensures before the first
        /// call.
        /// </summary>
        private void resetCapturing()
        {
            _detectionFace = new NFace ()
            {
                CaptureOptions = NBiometricCaptureOptions.Stream,
                HasMoreSamples = true
            };

            _detectionSubject.Faces.Clear();
            _detectionSubject.Faces.Add(_detectionFace);
            nFaceView.Face = _detectionFace;
        }

        /// <summary>
        /// Set at the start of the capture loop and nulled in its finally block, so it exists only
        /// while the loop runs.
        /// </summary>
        private NSubject _detectionSubject;
        private NFace _detectionFace;
        private delegate void updateStatusDelegate(NFace face);

        /// <summary>
        /// Runs on the worker thread. It creates a subject and face, builds one create-template
        /// task and starts device streaming. It then loops: attach the frame, skip it during the
        /// pause or when extraction is off, perform the task, and act on the status. After a
        /// template, an error or a final status, the face is replaced, and after an error or a
        /// successful template a new task is built too.
        /// </summary>
        private void CaptureFromCamera(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Named only once, since pooled worker threads can be reused with the name already
                // set.
                if (Thread.CurrentThread.Name == null)
                {
                    Thread.CurrentThread.Name = "CaptureFromCamera thread";
                }
                _detectionSubject = new NSubject();
                resetCapturing();

                // The task is reused across frames while the stream goes on, so the client can
                // build up samples of one face.
                NBiometricTask task = _client.CreateTask(NBiometricOperations.CreateTemplate, _detectionSubject);

                _camera.StartCapturing();

                NBiometricStatus status = NBiometricStatus.None;

                while (_isCapturing)
                {
                    // A null frame is skipped at once, so the loop keeps polling the device.
                    using (NImage image = _camera.GetFrame())
                    {
                        if (image == null)
                        {
                            continue;
                        }

                        // Each frame is attached before the pause and extraction checks, so the
                        // face always holds the latest frame even when no task runs.
                        _detectionFace.Image = image;

                        // For example, with a 2-second pause and a template taken 1.4 seconds ago,
                        // this frame is skipped. Frames are also skipped whenever SetExtraction
                        // has turned extraction off.
                        if (DateTime.Now.Subtract(_templateExtractedTime).TotalSeconds < _pause_seconds || !_isExtracting)
                        {
                            continue;
                        }

                        // Runs synchronously on this worker thread, so StopCapture's client Cancel
                        // is what can interrupt it.
                        _client.PerformTask(task);

                        // On error the face and the task are both replaced, and status keeps its
                        // earlier value. The status checks below then read the new task.
                        if (task.Error != null)
                        {
                            resetCapturing();
                            task = _client.CreateTask(NBiometricOperations.CreateTemplate, _detectionSubject);
                        }
                        else
                        {
                            // In this path status equals task.Status, which is the value later
                            // handed to UpdateFailed.
                            status = task.Status;
                        }

                        try
                        {
                            BiometricResultEventArgs replyArgs = new BiometricResultEventArgs();

                            // Stays Failed unless UpdateResult or UpdateFailed maps the status to
                            // something else.
                            replyArgs.Result = BiometricResult.Failed;

                            // On Ok, a result is raised only when the first face's first object
                            // holds a template. Either way the face and the task are rebuilt so
                            // the next extraction starts fresh.
                            if (task.Status == NBiometricStatus.Ok)
                            {
                                NFace face = task.Subjects[0].Faces[0];

                                if (face.Objects.Count > 0 && face.Objects[0].Template != null)
                                {
                                    UpdateResult(replyArgs);
                                    // Only a raised result restarts the pause timer.
                                    _templateExtractedTime = DateTime.Now;
                                }

                                resetCapturing();
                                task = _client.CreateTask(NBiometricOperations.CreateTemplate, _detectionSubject);
                            }
                            else if (
                                NBiometricTypes.IsBiometricStatusFinal(task.Status) ||
                                (task.Status == NBiometricStatus.BadObject))
                            {
                                resetCapturing();
                            }
                            else if (task.Status != NBiometricStatus.None)
                            {
                                UpdateFailed(status, replyArgs);

                                resetCapturing();
                            }

                        }
                        catch (Exception ex)
                        {
                            // SDK exceptions are logged and their code is sent through
                            // NotifyMessage. Other exceptions are ignored, and the loop goes on
                            // with the next frame.
                            if (ex is INeurotecException)
                            {
                                INeurotecException neurotecException = (INeurotecException)ex;
                                if (neurotecException != null)
                                {
                                    Log.Error(neurotecException);

                                    if (NotifyMessage != null)
                                    {
                                        NotifyMessage(ex.Source, neurotecException.Code);
                                    }
                                }

                                Log.Error(ex);
                            }
                        }
                    }
                }

                // Stops device streaming only if it is still running when the loop exits.
                if (_camera.IsCapturing)
                {
                    _camera.StopCapturing();
                }

                // Marks the end of the stream on the face before the finally block drops it.
                _detectionFace.HasMoreSamples = false;

                return;
            }
            catch (Exception ex)
            {
                // Catches failures outside the per-frame try, such as task creation or
                // StartCapturing.
                Log.Error(ex);
            }
            finally
            {
                // Runs on the normal return too, so the capture flag is false afterwards and
                // StartCapture must be called again.
                _detectionSubject = null;
                _detectionFace = null;
                _isCapturing = false;

                if (_enableICAO)
                {
                    // Sends a fixed source and code when the loop ends, only when ICAO logging was
                    // enabled at construction.
                    NotifyMessage?.Invoke("Neurotec", 101);
                }
            }
        }

        /// <summary>
        /// Maps the status to a result and logs it. For example, LivenessBlinkNotDetected becomes
        /// LivenessFailed and is logged as "NBiometricStatus.LivenessBlinkNotDetected". Unlisted
        /// statuses keep the caller's Failed and log nothing. OnResultAvailable is raised in every
        /// case.
        /// </summary>
        private void UpdateFailed(NBiometricStatus status, BiometricResultEventArgs eventArgs)
        {
            switch (status)
            {
                case NBiometricStatus.InternalError:
                    eventArgs.Result = BiometricResult.InternalError;
                    Log.Error("NBiometricStatus.InternalError");
                    break;
                case NBiometricStatus.Timeout:
                    eventArgs.Result = BiometricResult.Timeout;
                    Log.Error("NBiometricStatus.Timeout");
                    break;
                case NBiometricStatus.SpoofDetected:
                    eventArgs.Result = BiometricResult.BadPresentation;
                    Log.Error("NBiometricStatus.SpoofDetected");
                    break;
                case NBiometricStatus.FaceSpoofingDetected:
                case NBiometricStatus.EyesFaceSpoofDetected:
                case NBiometricStatus.LivenessBlinkNotDetected:
                case NBiometricStatus.LivenessHeadMovementNotDetected:
                    eventArgs.Result = BiometricResult.LivenessFailed;
                    Log.Error("NBiometricStatus." + status.ToString());
                    break;
                default:
                    break;
            }

            if (OnResultAvailable != null)
            {
                OnResultAvailable(this, eventArgs);
            }
        }

        /// <summary>
        /// Builds one EventIdData for each face that has exactly one object with a template,
        /// holding the JPEG image and the saved template. It then attaches the compliance
        /// confidences and raises OnResultAvailable.
        /// </summary>
        private void UpdateResult(BiometricResultEventArgs eventArgs)
        {
            eventArgs.Result = BiometricResult.Ok;
            eventArgs.EventIdData = new List<EventIdData>();

            foreach (var face in _detectionSubject.Faces)
            {
                if (face.Objects.Count == 1 && face.Objects[0].Template != null)
                {
                    // Mapping: Rotate 270 becomes Rotate90, 180 stays 180, 90 becomes Rotate270,
                    // and any other value means no transform. It is set before the image is saved
                    // as JPEG.
                    face.Image.Info.Transform = Rotate == 270 ? NImageRotateFlipType.Rotate90FlipNone  : (Rotate == 180 ? NImageRotateFlipType.Rotate180FlipNone : (Rotate == 90 ?  NImageRotateFlipType.Rotate270FlipNone : NImageRotateFlipType.RotateNoneFlipNone));
                    using (NBuffer rawData = face.Image.Save(NImageFormat.Jpeg))
                    using (NBuffer buffer = face.Objects[0].Template.Save())
                    {
                        EventIdData data = new EventIdData()
                        {
                            RawData = rawData.ToArray(),
                            TemplateData = buffer.ToArray(),
                            PeripheralType = PeripheralType.Camera
                        };

                        eventArgs.EventIdData.Add(data);

                        // The JPEG buffer is queued and saved under HardwareId while still inside
                        // the using block, before it is disposed.
                        if (_icaoLogger.CanLog)
                        {
                            _icaoLogger.EnqueImage(rawData);
                            _icaoLogger.SaveImageQueue(HardwareId);
                        }
                    }
                }
            }

            // Each entry is (type, mode, threshold, confidence). Liveness is added whenever its
            // mode is not NONE; quality and ISO are added only outside enrollment capture.
            List<(ComplianceValueType type, FacePropertyDetectionModes mode, byte threshold, byte confidence)> attributes =
                new List<(ComplianceValueType type, FacePropertyDetectionModes mode, byte threshold, byte confidence)>();

            (FacePropertyDetectionModes mode, byte threshold) livNHlevel = DeviceSettingsUtils.GetComplianceThreshold(ComplianceValueType.LIVENESS, 0);
            if (livNHlevel.mode != FacePropertyDetectionModes.NONE)
            {
                attributes.Add(GetAttributeConfidence(ComplianceValueType.LIVENESS, livNHlevel.mode, livNHlevel.threshold));
            }

            if (!isCaptureForEnroll)
            {
                (FacePropertyDetectionModes mode, byte threshold) Quality = DeviceSettingsUtils.GetComplianceThreshold(ComplianceValueType.Quality, 0);
                if (Quality.mode != FacePropertyDetectionModes.NONE)
                {
                    attributes.Add(GetAttributeConfidence(ComplianceValueType.Quality, Quality.mode, Quality.threshold));
                }

                (FacePropertyDetectionModes mode, byte threshold) iso = DeviceSettingsUtils.GetComplianceThreshold(ComplianceValueType.ISO, 0);
                if (iso.mode != FacePropertyDetectionModes.NONE)
                {
                    attributes.Add(GetAttributeConfidence(ComplianceValueType.ISO, iso.mode, iso.threshold));
                }
            }

            // Subscribers get the list under the name "FaceAttributes", empty when every mode is
            // NONE.
            eventArgs.Attribute = ("FaceAttributes", attributes);
            if (OnResultAvailable != null)
            {
                OnResultAvailable(this, eventArgs);
            }
        }


        /// <summary>
        /// Reads the value from the first face's first object, which UpdateResult has already
        /// checked. Quality reads FaceQuality, LIVENESS reads Liveness, and any other type,
        /// including ISO, reads Confidence. A reading of 254 is reported as 0, so it counts as the
        /// lowest confidence against the threshold.
        /// </summary>
        private  (ComplianceValueType type, FacePropertyDetectionModes mode, byte threshold, byte confidence) GetAttributeConfidence(ComplianceValueType type, FacePropertyDetectionModes mode, byte threshold)
        {
            NBiometricAttributeId nBiometricAttributeId = NBiometricAttributeId.Confidence;

            if (type == ComplianceValueType.Quality)
            {
                nBiometricAttributeId = NBiometricAttributeId.FaceQuality;
            }
            else if (type == ComplianceValueType.LIVENESS)
            {
                nBiometricAttributeId = NBiometricAttributeId.Liveness;
            }

            byte confidence =  _detectionSubject.Faces[0].Objects[0].GetAttributeValue(nBiometricAttributeId);
            confidence = confidence == 254 ? (byte)0 : confidence;

            return (type, mode, threshold, confidence);
        }

        /// <summary>
        /// Runs only when the device is not streaming. A format is chosen only if it matches
        /// CaptureWidth, CaptureHeight, the integer Fps and the subtype of the first listed format.
        /// If none matches, the current format stays, and its values are copied back into the
        /// properties either way.
        /// </summary>
        private void SetCameraFormat()
        {
            if (!_camera.IsCapturing)
            {
                NMediaFormat[] mediaFormats = _camera.GetFormats();
                NVideoFormat videoFormat;

                if (mediaFormats != null && mediaFormats.Count() > 0)
                {
                    try
                    {
                        string _captureFormat =  NVideoFormat.MediaSubtypeToString(mediaFormats[0].MediaSubtype);

                        // Each element is cast to NVideoFormat. A non-video entry throws, and the
                        // catch below ends the search with the current format kept.
                        foreach (NVideoFormat format in mediaFormats)
                        {
                            string _selectedformat = NVideoFormat.MediaSubtypeToString(format.MediaSubtype);
                            
                            if (format.Width == CaptureWidth && format.Height == CaptureHeight && _selectedformat == _captureFormat)
                            {
                                if ((int)format.FrameRate.Numerator / (int)format.FrameRate.Denominator ==  Fps)
                                {
                                    _camera.SetCurrentFormat(format);
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }

                videoFormat = _camera.GetCurrentFormat() as NVideoFormat;

                if (videoFormat != null)
                {
                    CaptureWidth = (int)videoFormat.Width;
                    CaptureHeight = (int)videoFormat.Height;
                    CaptureBitsPerPixel = videoFormat.MediaSubtype;
                    Fps = (int) videoFormat.FrameRate.Numerator / (int) videoFormat.FrameRate.Denominator;
                }

                // Uses the size copied back from the current format, so the threshold follows the
                // real resolution.
                _client.FacesMinimalInterOcularDistance = CalcIod(((uint) CaptureWidth), (uint) CaptureHeight);

                // Rotations above 180 become negative: 270 gives -90, while 90 and 180 pass
                // through unchanged.
                _client.SetProperty("Faces.RollAngleBase", Rotate <= 180 ? Rotate : Rotate - 360);
            }
        }

        /// <summary>
        /// Thresholds are based on pixel count. For example, 1920x1080 gives 80, 1280x720 (921600
        /// pixels, at least 480000) gives 50, and 640x480 (307200) gives 40.
        /// </summary>
        private int CalcIod(uint width, uint height)
        {
            uint pixels = width * height;

            if (pixels >= 1920*1080)
            {
                return 80;
            }

            if (pixels >= 800*600)
            {
                return 50;
            }

            return 40;
        }

        /// <summary>
        /// Baseline applied at the start of every InitParams, so overrides from an earlier
        /// enrollment or protection setup are reset. It always acts on _client.
        /// </summary>
        private void SetDefaultEngineParams()
        {
            _client.SetProperty("Faces.DetectionModelVersion", NAlgorithmOptimization.Version3);
            _client.SetProperty("Faces.DetectWithRotations", false);
            _client.SetProperty("Faces.DetectWithPose", true);
            _client.SetProperty("Faces.UseFastDetectWithPoseModel", true);
            _client.SetProperty("Faces.MinimalInterOcularDistance", 32);
            _client.SetProperty("Faces.MaximalRoll", 35);
            _client.SetProperty("Faces.MaximalYaw", 75);
            _client.SetProperty("Faces.MaximalPitch", 75);
            _client.SetProperty("Faces.ApplyFaceSelectionAfterAttributes", false);
            _client.SetProperty("Faces.StreamMinimalInterOcularDistance", 32);
            _client.SetProperty("Faces.FfpModelVersion", NAlgorithmOptimization.Version3);
            _client.SetProperty("Faces.TrackingModelVersion", NAlgorithmOptimization.Version3);

            _client.SetProperty("Faces.DetectAllFeaturePoints", true);
            _client.SetProperty("Faces.IcaoMaximalRoll", 35);
            _client.SetProperty("Faces.IcaoMaximalYaw", 45);
            _client.SetProperty("Faces.IcaoMaximalPitch", 45);
            _client.SetProperty("Faces.DisallowMultipleFaces", false);
            _client.SetProperty("Faces.AllowFaceToDisappear", false);
            _client.SetProperty("Faces.TemplateSize", NTemplateSize.Small);
            _client.SetProperty("Faces.EnhanceImage", false);
            _client.SetProperty("Faces.DetectTemplateQuality", true);
            _client.SetProperty("Faces.TemplateQualityThreshold", 50);
            _client.SetProperty("Faces.DetectProperties", false);
            _client.SetProperty("Faces.DetectMorphs", false);
            _client.SetProperty("Faces.DetermineAge", false);
            _client.SetProperty("Faces.CalculateAnatomyAttributes", false);
            _client.SetProperty("Faces.DetectLiveness", false);

            _client.SetProperty("Faces.DetectRA1", false);
            _client.SetProperty("Faces.DetectRA2", false);

            int minTemplateQuality = 50;

            _client.SetProperty("Faces.QualityThreshold", minTemplateQuality);

            _client.SetProperty("Faces.QualityThreshold", 70);
            _client.SetProperty("Faces.OcclusionThreshold", 100);
            _client.SetProperty("Faces.ResolutionThreshold", 0);
            _client.SetProperty("Faces.MotionBlurThreshold", 100);
            _client.SetProperty("Faces.CompressionArtifactsThreshold", 100);
            _client.SetProperty("Faces.NoiseThreshold", 100);
            _client.SetProperty("Faces.OverexposureThreshold", 100);
            _client.SetProperty("Faces.UnderexposureThreshold", 100);
            _client.SetProperty("Faces.SharpnessThreshold", 0);

            _client.SetProperty("Faces.SaturationThreshold", 0);
            _client.SetProperty("Faces.GrayscaleDensityThreshold", 0);
            _client.SetProperty("Faces.ContrastThreshold", 0);
            _client.SetProperty("Faces.CheckIcaoCompliance", false);
            _client.SetProperty("Faces.ImageResolutionThreshold", 0);
            _client.SetProperty("Faces.TokenFaceBackgroundPercentage", 100);

            _client.SetProperty("Faces.IcaoWarningsFilter", NIcaoWarnings.BackgroundUniformity | NIcaoWarnings.MouthOpen | NIcaoWarnings.LookingAway);
        }

        /// <summary>
        /// Steps run in order, and later ones win on shared keys: defaults, then enrollment, then
        /// protection, then ICAO. For example, with enrollment and protection both on,
        /// Faces.IcaoMaximalRoll ends at 15 rather than 25.
        /// </summary>
        private void InitParams(NBiometricClient client)
        {
            SetDefaultEngineParams();

            // Enrollment mode
            if (isCaptureForEnroll)
            {
                client.SetProperty("Faces.DetectProperties", true);
                client.SetProperty("Faces.UseSeperateBlink", true);

                client.SetProperty("Faces.IcaoMaximalRoll", 25);
                client.SetProperty("Faces.IcaoMaximalYaw", 25);
                client.SetProperty("Faces.IcaoMaximalPitch", 25);

                client.SetProperty("Faces.TokenFaceBackgroundPercentage", 80);

                // Falls back to 50 when the FACE_QUALITY setting gives no value.
                byte minTemplateQuality = DeviceSettingsUtils.GetValueAndCovertFor<byte>(ServiceSettingKey.FACE_QUALITY, (byte)50);

                client.SetProperty("Faces.QualityThreshold", minTemplateQuality);

                Log.Info($"Biometric service enrollment quality threshold: {minTemplateQuality}");

                client.SetProperty("Faces.OcclusionThreshold", 25);
                client.SetProperty("Faces.ResolutionThreshold", 50);
                client.SetProperty("Faces.MotionBlurThreshold", 25);
                client.SetProperty("Faces.CompressionArtifactsThreshold", 25);
                client.SetProperty("Faces.NoiseThreshold", 30);
                client.SetProperty("Faces.OverexposureThreshold", 20);
                client.SetProperty("Faces.UnderexposureThreshold", 20);
                client.SetProperty("Faces.SharpnessThreshold", 40);

                client.SetProperty("Faces.SaturationThreshold", 0);
                client.SetProperty("Faces.GrayscaleDensityThreshold", 0);
                client.SetProperty("Faces.ContrastThreshold", 0);
                client.SetProperty("Faces.CheckIcaoCompliance", false);
                client.SetProperty("Faces.ImageResolutionThreshold", 50);
                client.SetProperty("Faces.TokenFaceBackgroundPercentage", 80);
                client.SetProperty("Faces.HeadMovementThreshold", 50);
            }

            (FacePropertyDetectionModes mode, byte threshold) protection = DeviceSettingsUtils.GetComplianceThreshold(ComplianceValueType.Protection, 50);
            if (protection.mode != FacePropertyDetectionModes.NONE)
            {
                Log.Info($"Client side liveness Mode : {protection.mode} : Threshold : {protection.threshold}");

                client.SetProperty("Faces.DetectProperties", true);
                client.SetProperty("Faces.UseSeperateBlink", true);
                client.SetProperty("Faces.DetectLiveness", true);

                client.SetProperty("Faces.IcaoMaximalRoll", 15);
                client.SetProperty("Faces.IcaoMaximalYaw", 15);
                client.SetProperty("Faces.IcaoMaximalPitch", 15);

                client.SetProperty("Faces.TokenFaceBackgroundPercentage", 80);
                // Only PASSIVE mode passes the configured threshold; every other active mode sets
                // 0.
                client.SetProperty("Faces.LivenessThreshold", protection.mode == FacePropertyDetectionModes.PASSIVE ? protection.threshold : (byte)0);
                
                client.SetProperty("Faces.ImageLivenessInputType", 69775);
                client.SetProperty("Faces.ImageLivenessOutputType", 2);

                client.SetProperty("Faces.ImageLivenessQualityThreshold", 0);
                client.SetProperty("Faces.ImageLivenessExposureThreshold", 100);

                client.SetProperty("Faces.HeadMovementThreshold", 50);
            }

            // Turns on compliance checks on the client, then applies each property from the
            // logger. A rejected key or value is logged and skipped, so the rest still apply.
            if (_enableICAO)
            {
                _client.FacesCheckIcaoCompliance = true;
                _client.FacesIcaoRemoveRedEye = true;
                _client.FacesIcaoRemoveBackground = true;

                foreach (var pair in _icaoLogger.GetParams())
                {
                    try
                    {
                        client.SetProperty(pair.Key, pair.Value);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("ICAO param error: ", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Runs when CaptureFromCamera returns and releases StopCapture's wait. If nothing is
        /// waiting, the event stays set, and the next WaitOne returns at once.
        /// </summary>
        private void CaptureCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                _resetEvent.Set();
            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        /// <summary>
        /// An explicit interface implementation, so it can only be called through an ICamera
        /// reference. It calls Force on the client.
        /// </summary>
        void ICamera.ForceExtraction()
        {
            _client.Force();
        }
    }
}

/*
 * Drives one Neurotec camera through an NBiometricClient and turns its frames into live previews,
 * face-tracking events and extracted face templates with JPEG images. StartCapture loads the
 * client settings, picks the capture format and starts the CaptureFromCamera loop. When neither
 * ICAO checking nor liveness is configured, the loop pulls frames itself (CaptureFromFrames) while
 * a second worker feeds previews. Otherwise the client captures the device stream
 * (CaptureFromStream). A face is flagged by image status updates or SetFaceStatus, and
 * SetExtraction then requests a template; each finished attempt reports through OnResultAvailable,
 * which, like OnImagePreview, is raised on thread-pool tasks. The flags _canContinueCapturing,
 * _isExtracting and _isDetected are shared between caller threads, both workers and client
 * callbacks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using NCheck.Core;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service.Camera;
using NCheck.Core.Util;
using Neurotec;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Client;
using Neurotec.Collections.ObjectModel;
using Neurotec.Devices;
using Neurotec.Images;
using Neurotec.IO;
using Neurotec.Media;

namespace MelreTor.Service.Camera
{
    public class NdmCamera : ICamera, IDisposable
    {
        #region Variables

        private static readonly ILogger Log = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Runs CaptureFromCamera; its completion handler sets _resetEvent so StopCapture can wait
        /// for it.
        /// </summary>
        private readonly System.ComponentModel.BackgroundWorker _worker;
        /// <summary>
        /// Runs PreviewFromCamera only in frame-capture mode; in stream mode, previews come from
        /// Face_PropertyChanged instead.
        /// </summary>
        private readonly System.ComponentModel.BackgroundWorker _previewWorker;
        /// <summary>
        /// Keeps the capture loop and CaptureFromFrames running; StartCapture sets it, while
        /// StopCapture and Dispose clear it.
        /// </summary>
        private bool _canContinueCapturing;
        private NBiometricClient _client;
        private FaceImageLogger _faceImageLogger;
        private ICAOLogger _icaoLogger;
        /// <summary>
        /// Copied from the ICAO logger at construction; it forces stream mode, enables compliance
        /// checks in InitParams and gates NotifyMessage codes 100 and 101.
        /// </summary>
        private bool _enableICAO;
        /// <summary>
        /// True while the latest face image has status Ok, or after a caller sets it through
        /// SetFaceStatus; extraction is accepted only while it is set.
        /// </summary>
        private bool _isDetected;

        public NCamera NCameraInstance { get; set; }
        public string Name => NCameraInstance.DisplayName;
        /// <summary>
        /// Frame-rate numerator used to pick a format; SetCameraFormat overwrites it with the rate
        /// actually in effect, and HasFrameLimit treats -1 as no limit.
        /// </summary>
        public int Fps { get; set; }

        /// <summary>
        /// Set when SetExtraction accepts a request and cleared in the finally of every
        /// CaptureFromCamera iteration, so each request covers one attempt.
        /// </summary>
        private bool _isExtracting;
        /// <summary>
        /// Marks that face images were queued since the last flush, so the queue is saved when the
        /// face is lost or at finalization.
        /// </summary>
        private bool _queueImages;
        /// <summary>
        /// Signalled by CaptureCompleted; StopCapture waits on it for up to one second.
        /// </summary>
        private readonly AutoResetEvent _resetEvent = new AutoResetEvent(false);
        private DateTime _previousFrameTime = DateTime.MinValue;
        /// <summary>
        /// NLAttributes currently in face.Objects, each subscribed to FaceObject_PropertyChanged;
        /// FaceObjects_CollectionChanged keeps it in step, and it is emptied whenever a face is
        /// discarded.
        /// </summary>
        private List<NLAttributes> _faceAttributes = new List<NLAttributes>();

        #endregion

        /// <summary>
        /// Binds the client to this camera alone, with the device manager off, and wires both
        /// workers. _enableICAO must be assigned before InitParams because InitParams reads it.
        /// _isFrameCapture is derived afterwards because it depends on the liveness mode that
        /// InitParams sets.
        /// </summary>
        public NdmCamera(NCamera camera, string appName)
        {
            NCameraInstance = camera;
            _client = new NBiometricClient
            {
                UseDeviceManager = false,
                FaceCaptureDevice = camera
            };

            _worker = new System.ComponentModel.BackgroundWorker();
            _worker.DoWork += CaptureFromCamera;
            _worker.WorkerSupportsCancellation = true;
            _worker.RunWorkerCompleted += CaptureCompleted;

            _previewWorker = new System.ComponentModel.BackgroundWorker();
            _previewWorker.DoWork += PreviewFromCamera;
            _faceImageLogger = new FaceImageLogger(appName);
            _icaoLogger = new ICAOLogger(appName);
            _enableICAO = _icaoLogger.CanLog;
            InitParams(_client);
            _isFrameCapture = !_enableICAO && _client.FacesLivenessMode == NLivenessMode.None;

        }

        /// <summary>
        /// Frame-mode preview loop: while the camera is capturing, each frame becomes a bitmap
        /// before the using block disposes it, and OnImagePreview is raised on a thread-pool task.
        /// Any exception ends the loop, and this worker run, after a 200 ms pause.
        /// </summary>
        private void PreviewFromCamera(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                while (NCameraInstance.IsCapturing)
                {
                    using (var img = NCameraInstance.GetFrame())

                    {
                        if (img != null)
                        {
                            var previewArgs = new CameraEventArgs(img.ToBitmap(), Fps);
                            System.Threading.Tasks.Task.Run(() => OnImagePreview?.Invoke(this, previewArgs));
                        }
                    }
                }
            }
            catch (Exception)
            {
                Thread.Sleep(200);
            }
        }


        public int CaptureWidth { get; set; }
        public int CaptureHeight { get; set; }
        public int CaptureBitsPerPixel { get; set; }

        public string HardwareId => GetHardwareId();

        public PeripheralType PeripheralType => PeripheralType.FACE;

        /// <summary>
        /// Collapses an Id of the form X|X to X when both halves are non-empty and equal. For
        /// example, cam1|cam1 gives cam1, while cam1|cam2 or an Id with three parts is returned
        /// unchanged. Any exception also leaves the full Id.
        /// </summary>
        private string GetHardwareId()
        {
            string hardwareId = NCameraInstance.Id;
            try
            {
                if (NCameraInstance.Id.Contains('|'))
                {
                    string[] ids = NCameraInstance.Id.Split('|');
                    if (ids.Count() == 2)
                    {
                        if (!string.IsNullOrEmpty(ids[0]) && !string.IsNullOrEmpty(ids[1]))
                        {
                            if (ids[0].Equals(ids[1]))
                            {
                                hardwareId = ids[0];
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { }
            return hardwareId;
        }
        public bool HasFrameLimit => Fps != -1;

        /// <summary>
        /// Degrees of camera rotation, read when saving extracted images and when setting
        /// Faces.RollAngleBase in SetCameraFormat.
        /// </summary>
        public int Rotate { get; set; }

        /// <summary>
        /// Lists only the NVideoFormat entries of the camera and uses the frame-rate numerator as
        /// the rate; it returns an empty list when the camera reports no formats.
        /// </summary>
        public IList<CaptureSize> CaptureSizes
        {
            get
            {
                var resolutions = new List<CaptureSize>();
                NMediaFormat[] cameraCaptureFormats = null;

                cameraCaptureFormats = NCameraInstance.GetFormats();
                if (cameraCaptureFormats != null)
                {
                    foreach (var mediaFormat in cameraCaptureFormats)
                    {
                        NVideoFormat format = mediaFormat as NVideoFormat;
                        if (format != null)
                        {
                            var value = new CaptureSize((int)format.Width, (int)format.Height, format.MediaSubtype, (int)format.FrameRate.Numerator, format.ToString(), null);
                            resolutions.Add(value);

                        }
                    }
                }
                return resolutions;
            }
        }
        /// <summary>
        /// Selects the enrollment quality setting and disables liveness in InitParams; it takes
        /// effect at the next StartCapture.
        /// </summary>
        public bool isCaptureForEnroll { get; set; }
        public bool FlipHorizontal { get; set; }
        public string CaptureSettingsDescription { get; set; }


        public event EventHandler<CameraEventArgs> OnImagePreview;
        public event EventHandler<BiometricResultEventArgs> OnResultAvailable;

        /// <summary>
        /// Invoked on the calling thread with a source and a code: 100 and 101 around ICAO
        /// extractions, or a Neurotec error code when the capture loop fails.
        /// </summary>
        public event Action<string, int> NotifyMessage;

        /// <summary>
        /// Only stops capture; the client itself is disposed in the finalizer.
        /// </summary>
        public void Dispose()
        {
            _canContinueCapturing = false;
            StopCapture();
        }

        /// <summary>
        /// Selects the capture path: true pulls frames through GetFrame and detects per frame,
        /// while false lets the client capture the device stream. It is recomputed on each
        /// StartCamera.
        /// </summary>
        private bool _isFrameCapture = true;

        /// <summary>
        /// Returns false only if starting threw; when the worker is already running, nothing
        /// restarts and true is still returned.
        /// </summary>
        public bool StartCapture()
        {
            _canContinueCapturing = true;
            try
            {
                StartCamera();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Does nothing while the capture worker is busy. Settings are reloaded before the mode is
        /// derived. The format is set before StartCapturing because SetCameraFormat changes it only
        /// while the camera is idle.
        /// </summary>
        private void StartCamera()
        {
            if (!_worker.IsBusy)
            {
                InitParams(_client);
                _isFrameCapture = !_enableICAO && _client.FacesLivenessMode == NLivenessMode.None;
                SetCameraFormat();
                if (_isFrameCapture)
                {
                    NCameraInstance.StartCapturing();
                    _previewWorker.RunWorkerAsync();
                }
                _worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// The next face image status seen in Face_PropertyChanged overwrites this value.
        /// </summary>
        public void SetFaceStatus(bool detected)
        {
            _isDetected = detected;
        }

        /// <summary>
        /// The lock stops two callers from both starting an extraction. A request is accepted only
        /// when none is running and a face is detected. In stream mode it calls Force, with
        /// NotifyMessage 100 first when ICAO is on; in frame mode the flag alone lets
        /// CaptureFromFrames move on to template creation. Disabling cancels the running client
        /// operation, but the flag itself is cleared by the capture loop.
        /// </summary>
        public void SetExtraction(bool enable)
        {
            lock (this)
            {
                if (!_isExtracting && enable && _isDetected)
                {
                    if (!_isFrameCapture)
                    {
                        if (_enableICAO)
                        {
                            NotifyMessage?.Invoke(("Neurotec"), 100);
                        }
                        _client.Force();
                    }
                    _isExtracting = true;
                }

                if (_isExtracting && !enable)
                {
                    _client.Cancel();
                }
            }
        }


        /// <summary>
        /// Clears the loop flag first so the loop exits once the cancelled operation returns. It
        /// then stops the camera started in frame mode, cancels the client and waits up to one
        /// second for CaptureCompleted. Exceptions are swallowed so Dispose can call it in any
        /// state.
        /// </summary>
        public void StopCapture()
        {
            try
            {
                _canContinueCapturing = false;
                if (_worker.IsBusy)
                {
                    if (_isFrameCapture)
                    {
                        NCameraInstance.StopCapturing();
                    }
                    _client.Cancel();
                    _worker.CancelAsync();
                    _resetEvent.WaitOne(1000);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Capture loop for _worker. From the second iteration on, it disposes the previous face
        /// and subject and publishes a Detected result with an empty object list. It then builds a
        /// fresh subject with one face, captures through the selected path and raises one result
        /// mapped from the status; Canceled raises none.
        /// </summary>
        private void CaptureFromCamera(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                if (null == Thread.CurrentThread.Name)
                {
                    Thread.CurrentThread.Name = "CaptureFromCamera thread";
                }
                NFace face = null;
                NSubject subject = null;

                while (_canContinueCapturing)
                {
                    try
                    {
                        // Handlers are detached before disposal so the old face's events are no
                        // longer handled here.
                        if (face != null)
                        {
                            face.Objects.CollectionChanged -= FaceObjects_CollectionChanged;
                            face.PropertyChanged -= Face_PropertyChanged;
                            foreach (var item in _faceAttributes)
                            {
                                item.PropertyChanged -= FaceObject_PropertyChanged;
                            }
                            _faceAttributes.Clear();
                            face.Dispose();
                            subject.Dispose();
                            GC.Collect();

                            // Publishes an empty tracked-object list before the new attempt
                            // starts.
                            System.Threading.Tasks.Task.Run(() => OnResultAvailable?.Invoke(this,
                            new BiometricResultEventArgs() { Result = BiometricResult.Detected, Objects = new List<object>() }));
                        }

                        subject = new NSubject();
                        face = new NFace();

                        subject.Faces.Add(face);
                        face.PropertyChanged += Face_PropertyChanged;
                        face.Objects.CollectionChanged += FaceObjects_CollectionChanged;

                        NBiometricStatus status = NBiometricStatus.None;

                        if (_isFrameCapture)
                        {
                            status = CaptureFromFrames(face, subject);
                        }
                        else
                        {
                            status = CaptureFromStream(face, subject);
                        }

                        var resultArgs = new BiometricResultEventArgs() { Result = BiometricResult.NotExtracted };
                        if (status == NBiometricStatus.Ok)
                        {
                            resultArgs.Result = BiometricResult.Extracted;
                            resultArgs.EventIdData = new List<EventIdData>();
                            foreach (var f in subject.Faces)
                            {
                                // Only faces with exactly one detected object and a template are
                                // reported.
                                if (f.Objects.Count == 1)
                                {
                                    if (f.Objects[0].Template != null)
                                    {
                                        // Rotate 270 maps to Rotate90, 90 to Rotate270 and 180 to
                                        // Rotate180; any other value leaves the saved image
                                        // unrotated.
                                        f.Image.Info.Transform = Rotate == 270 ? NImageRotateFlipType.Rotate90FlipNone :
                                               (Rotate == 180 ? NImageRotateFlipType.Rotate180FlipNone :
                                               (Rotate == 90 ? NImageRotateFlipType.Rotate270FlipNone : NImageRotateFlipType.RotateNoneFlipNone));
                                        using (var rawData = f.Image.Save(NImageFormat.Jpeg))
                                        {
                                            using (var templateData = f.Objects[0].Template.Save())
                                            {
                                                resultArgs.EventIdData.Add(new EventIdData()
                                                {
                                                    RawData = rawData.ToArray(),
                                                    TemplateData = templateData.ToArray(),
                                                    PeripheralType = PeripheralType.FACE,
                                                });
                                                // With ICAO logging on, each extracted image is
                                                // queued and the queue is saved under the hardware
                                                // id at once.
                                                if (_icaoLogger.CanLog)
                                                {
                                                    _icaoLogger.EnqueImage(rawData);
                                                    _icaoLogger.SaveImageQueue(HardwareId);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // A hat is reported when headwear confidence is at least the threshold
                            // and below 254. With the default threshold of 50, a value of 120 sets
                            // HatDetected, while 30 or 254 clears it.
                            int hReshold = DeviceSettingsUtils.GetValueAndCovertFor<byte>(ServiceSettingKey.HAT_DETECTION_THRESHOLD, 50);
                            int headWarmth = face.Objects[0].GetAttributeValue(NBiometricAttributeId.HeadwearConfidence);
                            if (headWarmth < 254 && headWarmth >= hReshold)
                            {
                                resultArgs.HatDetected = true;
                            }
                            else
                            {
                                resultArgs.HatDetected = false;
                            }

                            // A mask is reported for any confidence below 254, and the raw
                            // confidence is passed along as well.
                            int confidence = face.Objects[0].GetAttributeValue(NBiometricAttributeId.MaskConfidence);
                            bool detected = confidence < 254;
                            resultArgs.MaskDetected = detected;
                            resultArgs.MaskConfidece = confidence;
                        }
                        else if (status == NBiometricStatus.Canceled)
                        {
                            // A cancelled attempt raises no result; the finally block still runs,
                            // and the loop condition is checked again.
                            continue;
                        }
                        else if (status == NBiometricStatus.ObjectNotFound)
                        {
                            resultArgs.Result = BiometricResult.NotDetected;
                            Log.Error("NBiometricStatus.ObjectNotFound");
                        }
                        else if (status == NBiometricStatus.InternalError)
                        {
                            resultArgs.Result = BiometricResult.Error;
                            Log.Error("NBiometricStatus.InternalError");
                        }
                        else if (status == NBiometricStatus.SpoofDetected)
                        {
                            resultArgs.Result = BiometricResult.SpoofDetected;
                            Log.Error("NBiometricStatus.SpoofDetected");
                        }
                        else if (status == NBiometricStatus.Timeout)
                        {
                            resultArgs.Result = BiometricResult.Timeout;
                            Log.Error("NBiometricStatus.Timeout");
                        }
                        else
                        {
                            resultArgs.Result = BiometricResult.Error;
                            Log.Error(string.Format("NBiometricStatus.{0}", status.ToString()));
                        }
                        System.Threading.Tasks.Task.Run(() => OnResultAvailable?.Invoke(this, resultArgs));
                    }
                    catch (Exception ex)
                    {
                        // Pauses so that a repeating failure does not spin the loop.
                        Log.Error(ex);

                        Thread.Sleep(1000);
                    }
                    finally
                    {
                        // Runs after every iteration, including cancelled ones, so an accepted
                        // extraction request covers at most one attempt.
                        if (_enableICAO)
                        {
                            NotifyMessage?.Invoke(("Neurotec"), 101);
                        }
                        _isExtracting = false;
                    }
                }
                // Final cleanup once the loop flag is cleared, mirroring the per-iteration
                // disposal.
                if (face != null)
                {
                    foreach (var item in _faceAttributes)
                    {
                        item.PropertyChanged -= FaceObject_PropertyChanged;
                    }
                    face.Objects.CollectionChanged -= FaceObjects_CollectionChanged;
                    face.PropertyChanged -= Face_PropertyChanged;
                    face.Reset();
                    subject.Clear();
                    _faceAttributes.Clear();
                    face.Dispose();
                    subject.Dispose();
                    GC.Collect();
                }

                return;
            }
            catch (Exception ex)
            {
                // Only Neurotec exceptions are logged and forwarded through NotifyMessage with
                // their code; any other exception ends the worker without a log entry.
                if (ex is INeurotecException)
                {
                    INeurotecException biometricException = ex as INeurotecException;
                    if (null != (biometricException as INeurotecException))
                    {
                        Log.Error(biometricException);
                        NotifyMessage?.Invoke(ex.Source, (biometricException).Code);
                    }
                    Log.Error(ex);
                }
                return;
            }
            finally
            {
                // Stops the camera however the loop ended.
                try
                {
                    if (NCameraInstance.IsCapturing)
                    {
                        NCameraInstance.StopCapturing();
                    }
                }
                catch (Exception guax)
                {
                    Log.Error(guax);
                }
            }
        }

        /// <summary>
        /// Stream capture by the client itself. Manual is added until an extraction has been
        /// accepted for a detected face, so the template is taken when SetExtraction or
        /// ForceExtraction calls Force.
        /// </summary>
        private NBiometricStatus CaptureFromStream(NFace face, NSubject subject)
        {
            face.CaptureOptions = NBiometricCaptureOptions.Stream;
            if (!_isExtracting || !_isDetected)
            {
                face.CaptureOptions |= NBiometricCaptureOptions.Manual;
            }

            return _client.CreateTemplate(subject);
        }

        /// <summary>
        /// Frame-mode capture. HasMoreSamples keeps the face open while each new frame is detected.
        /// Once detection succeeds with extraction requested and a face detected, the face is
        /// closed, liveness settings are applied and the template is created from the current
        /// frame. Returns Canceled when the loop flag clears or a frame cannot be read.
        /// </summary>
        private NBiometricStatus CaptureFromFrames(NFace face, NSubject subject)
        {
            face.HasMoreSamples = true;
            NBiometricOperations operations = NBiometricOperations.Detect;
            while (_canContinueCapturing)
            {
                if (_isFrameCapture)
                {
                    // The previous frame is disposed before it is replaced, so frames do not pile
                    // up across iterations.
                    if (face.Image != null)
                    {
                        face.Image.Dispose();
                    }
                    face.Image = null;
                    NImage frame = null;
                    try
                    {
                        frame = NCameraInstance.GetFrame();
                        face.Image = frame;
                    }
                    catch (Exception ex)
                    {
                        // A failed frame read ends this attempt as Canceled after a pause, and the
                        // outer loop starts a new attempt.
                        Thread.Sleep(200);
                        break;
                    }
                }
                using NBiometricTask task = _client.CreateTask(operations, subject);

                _client.PerformTask(task);

                if (NBiometricStatus.Ok == task.Status)
                {
                    if (operations == NBiometricOperations.Detect)
                    {
                        if (_isExtracting && _isDetected)
                        {
                            face.HasMoreSamples = false;
                            // Liveness settings are read only at extraction time, so changed
                            // settings apply to the next extraction.
                            _client.FacesDetectLiveness = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.AntiSpoofingCheck, false);
                            _client.SetProperty("Faces.ImageLivenessOutputType", 1);
                            _client.SetProperty("Faces.ImageLivenessInputType", 262143);
                            _client.FacesLivenessConfidenceThreshold = DeviceSettingsUtils.GetValueAndCovertFor<byte>(ServiceSettingKey.LIVENESS_CONFIDENCE_THRESHOLD, 50);
                            _client.FacesLivenessThreshold = DeviceSettingsUtils.GetValueAndCovertFor<byte>(ServiceSettingKey.FACE_LIVENESS_THRESHOLD, 50);
                            return _client.CreateTemplate(subject);
                        }
                    }
                }
                else if (task.Status != NBiometricStatus.None)
                {
                    // Errors are logged and followed by a pause; any other status simply moves on
                    // to the next frame.
                    if (task.Error != null)
                    {
                        Log.Error(task.Error);
                        Thread.Sleep(1000);
                    }
                }
            }
            return NBiometricStatus.Canceled;
        }

        /// <summary>
        /// Runs only while the camera is idle. It selects the format whose width, height, subtype
        /// and frame-rate numerator all match the capture properties. It then copies the format
        /// actually in effect back into those properties, so they stay correct even when nothing
        /// matched.
        /// </summary>
        private void SetCameraFormat()
        {
            if (!NCameraInstance.IsCapturing)
            {
                NMediaFormat[] cameraCaptureFormats = NCameraInstance.GetFormats();
                if (cameraCaptureFormats != null)
                {
                    try
                    {
                        // The foreach cast throws on a non-video format; the empty catch then ends
                        // the search, and the current format stays.
                        foreach (NVideoFormat format in cameraCaptureFormats)
                        {
                            if (format.Width == CaptureWidth && format.Height == CaptureHeight && format.MediaSubtype == CaptureBitsPerPixel)
                            {
                                if (format.FrameRate.Numerator == Fps)
                                {
                                    NCameraInstance.SetCurrentFormat(format);
                                    break;
                                }

                            }

                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }
                var currentFormat = NCameraInstance.GetCurrentFormat() as NVideoFormat;
                if (currentFormat != null)
                {
                    CaptureWidth = (int)currentFormat.Width;
                    CaptureHeight = (int)currentFormat.Height;
                    CaptureBitsPerPixel = currentFormat.MediaSubtype;
                    Fps = (int)currentFormat.FrameRate.Numerator;
                }
                // Replaces the baseline inter-ocular distance set by InitParams with one scaled to
                // the chosen resolution.
                _client.FacesMinimalInterOcularDistance = CalcIod((uint)CaptureWidth, (uint)CaptureHeight);
                // Maps Rotate into the range -180 to 180: 270 becomes -90, while 90 and 180 stay
                // as they are.
                _client.SetProperty("Faces.RollAngleBase", Rotate <= 180 ? Rotate : Rotate - 360);
            }
        }

        /// <summary>
        /// Handles each new face image from the client. It sets _isDetected from the image status
        /// and queues Ok images for the face-image log. On a thread-pool task it raises the
        /// stream-mode preview and flushes the log queue once the face is lost (ObjectNotFound).
        /// Bitmap and status are taken first because the face can be replaced before the task runs.
        /// </summary>
        private async void Face_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Image")
            {
                if (sender == null || ((NFace)sender).Image == null)
                {
                    return;
                }
                var item = (NFace)sender;
                var bitmap = item.Image.ToBitmap();
                var status = item.Status;
                if (status == NBiometricStatus.Ok)
                {
                    _isDetected = true;
                }
                else
                {
                    _isDetected = false;
                }
                if (status == NBiometricStatus.Ok && _faceImageLogger.CanLog)
                {
                    _faceImageLogger.EnqueImage(item.Image.Save(NImageFormat.Jpeg));
                    _queueImages = true;
                }

                await System.Threading.Tasks.Task.Run(() =>
                {
                    if (OnImagePreview != null && !_isFrameCapture)
                    {
                        OnImagePreview?.Invoke(this, new CameraEventArgs(bitmap, Fps));
                    }
                    if (status == NBiometricStatus.ObjectNotFound)
                    {
                        if (_queueImages)
                        {
                            _faceImageLogger.SaveImageQueue(HardwareId);
                            _queueImages = false;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Keeps _faceAttributes and their subscriptions in step with face.Objects, then publishes
        /// the current tracking ids as a Detected result. Reset drops every entry, Replace
        /// unsubscribes old items before adding new ones, and Remove only touches items already
        /// tracked.
        /// </summary>
        private void FaceObjects_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            BiometricResultEventArgs resultArgs = new BiometricResultEventArgs() { Result = BiometricResult.Detected };
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                foreach (var item in _faceAttributes)
                {
                    item.PropertyChanged -= FaceObject_PropertyChanged;
                }
                _faceAttributes.Clear();
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add ||
                     e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
            {
                if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace && e.OldItems != null)
                {
                    foreach (var item in e.OldItems)
                    {
                        ((NLAttributes)item).PropertyChanged -= FaceObject_PropertyChanged;
                        _faceAttributes.Remove((NLAttributes)item);
                    }
                }
                if (e.NewItems != null)
                {
                    foreach (var item in e.NewItems)
                    {
                        _faceAttributes.Add((NLAttributes)item);
                        ((NLAttributes)item).PropertyChanged += FaceObject_PropertyChanged;
                    }
                }
            }
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                if (e.OldItems != null)
                {
                    foreach (var item in e.OldItems)
                    {
                        if (_faceAttributes.Contains((NLAttributes)item))
                        {
                            ((NLAttributes)item).PropertyChanged -= FaceObject_PropertyChanged;
                            _faceAttributes.Remove((NLAttributes)item);
                        }
                    }
                }
            }
            resultArgs.Objects = _faceAttributes.Select(x => (object)TrackingId(x)).ToList();
            System.Threading.Tasks.Task.Run(() => OnResultAvailable?.Invoke(this, resultArgs));
        }

        /// <summary>
        /// Publishes one attribute change of a tracked face, using its tracking id as the event
        /// sender. Flag enums become the list of set flag names: a value combining two flags yields
        /// both names, and a zero value yields the zero-valued member names. A name that is not a
        /// property but parses as an NBiometricAttributeId is read through GetAttributeValue.
        /// </summary>
        private void FaceObject_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var face = (NLAttributes)sender;
            var value = typeof(NLAttributes).GetProperty(e.PropertyName)?.GetValue(face);
            if (value is NLivenessAction || value is NIcaoWarnings)
            {
                value = Enum.GetValues(value.GetType()).Cast<Enum>().Where(x => ((Enum)value).HasFlag(x) && (Convert.ToInt64(x) != 0 || Convert.ToInt64(value) == 0)).Select(x => x.ToString()).ToList();
            }
            else if (value == null && Enum.TryParse(e.PropertyName, out NBiometricAttributeId attributeId))
            {
                value = face.GetAttributeValue(attributeId);
            }
            BiometricResultEventArgs resultArgs = new BiometricResultEventArgs() { Result = BiometricResult.Detected, Attribute = (e.PropertyName, value) };
            System.Threading.Tasks.Task.Run(() => OnResultAvailable?.Invoke(TrackingId(face), resultArgs));
        }

        /// <summary>
        /// Ids stay distinct only as far as the hash codes of the attribute objects differ.
        /// </summary>
        private static string TrackingId(NLAttributes face)
        {
            return "Face" + face.GetHashCode();
        }

        /// <summary>
        /// Derives the minimal inter-ocular distance from the pixel count. 1920x1080 gives 80,
        /// 1280x720 (921600 pixels) gives 50, and 640x480 (307200 pixels) or 0x0 gives 40.
        /// </summary>
        private int CalcIod(uint width, uint height)
        {
            uint value = width * height;

            if (value >= (1920 * 1080))
            {
                return 80;
            }
            if (value >= (800 * 600))
            {
                return 50;
            }
            return 40;
        }

        /// <summary>
        /// Loads every client setting from the device settings, with defaults, and logs each value.
        /// It runs in the constructor and on every start, so setting changes and isCaptureForEnroll
        /// apply at the next StartCapture.
        /// </summary>
        private void InitParams(NBiometricClient client)
        {
            // CalcIod(0, 0) yields the lowest value, 40, until SetCameraFormat knows the
            // resolution.
            int ioDistance = CalcIod(0, 0);
            client.FacesMinimalInterOcularDistance = ioDistance;
            Log.Info(string.Format("Biometric service FacesMinimalInterOcularDistance: {0}", client.FacesMinimalInterOcularDistance));
            var faceConfidenceThreshold = DeviceSettingsUtils.GetValueAndCovertFor<byte>(ServiceSettingKey.FACE_CONFIDENCE, 40);
            client.FacesConfidenceThreshold = faceConfidenceThreshold;
            Log.Info(string.Format("Biometric service FacesConfidenceThreshold: {0}", client.FacesConfidenceThreshold));
            int quality = DeviceSettingsUtils.GetValueAndCovertFor<byte>(isCaptureForEnroll ? ServiceSettingKey.ENROLLMENT_FACE_QUALITY : ServiceSettingKey.FACE_QUALITY, 40);
            client.FacesQualityThreshold = (byte)quality;
            Log.Info(string.Format("Biometric service FacesQualityThreshold: {0}", client.FacesQualityThreshold));
            NTemplateSize templateSizeLocal = NTemplateSize.Medium;
            var templateSizeValue = DeviceSettingsUtils.GetValueFor(ServiceSettingKey.FACE_TEMPLATE_SIZE);

            // Any value other than LARGE, or no setting at all, keeps Medium.
            if (templateSizeValue != null && templateSizeValue.Value != null)
            {
                if (templateSizeValue.Value.ToString().Equals(FaceTemplateSize.LARGE.ToString()))
                {
                    templateSizeLocal = NTemplateSize.Large;
                }
            }

            client.FacesTemplateSize = templateSizeLocal;
            Log.Info(string.Format("Biometric service FacesTemplateSize: {0}", templateSizeLocal));

            client.FacesMaximalYaw = DeviceSettingsUtils.GetValueAndCovertFor<float>(ServiceSettingKey.MAX_FACE_YAW, 30);
            Log.Info(string.Format("Biometric service FacesMaximalYaw: {0}", client.FacesMaximalYaw));

            client.FacesMaximalRoll = 15F;
            Log.Info(string.Format("Biometric service FacesMaximalRoll: {0}", client.FacesMaximalRoll));

            client.FacesLivenessMode = GetLivenessModeFrom();
            Log.Info(string.Format("Biometric service FacesLivenessMode: {0}", client.FacesLivenessMode.ToString()));

            client.FacesLivenessThreshold = DeviceSettingsUtils.GetValueAndCovertFor<byte>(ServiceSettingKey.FACE_LIVENESS_THRESHOLD, 50);
            Log.Info(string.Format("Biometric service FacesLivenessThreshold: {0}", client.FacesLivenessThreshold));

            client.FacesPassiveLivenessSensitivityThreshold = DeviceSettingsUtils.GetValueAndCovertFor<byte>(ServiceSettingKey.FACE_PASSIVE_LIVENESS_QUALITY_TRESHOLD, 60);
            Log.Info(string.Format("Biometric service FacesPassiveLivenessSensitivityThreshold: {0}", client.FacesPassiveLivenessSensitivityThreshold));


            bool enableHat = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.ENABLE_HAT_DETECTION, false);
            int hatThreshold = DeviceSettingsUtils.GetValueAndCovertFor<byte>(ServiceSettingKey.HAT_DETECTION_THRESHOLD, 50);
            Log.Info(string.Format("Hat Detection: {0}, Threshold: {1}", enableHat, hatThreshold));

            // Enabling hat detection only turns on face property detection; the threshold itself
            // is applied in CaptureFromCamera.
            if (enableHat)
            {
                client.FacesDetectProperties = true;
            }
            if (_enableICAO)
            {
                client.FacesCheckIcaoCompliance = true;
                client.FacesIcaoRemoveRedEye = true;
                client.FacesIcaoRemoveBackground = true;

                // Each ICAO parameter is set separately, so a rejected one is logged without
                // stopping the rest.
                foreach (var param in _icaoLogger.GetParams())
                {
                    try
                    {
                        client.SetProperty(param.Key, param.Value);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("ICAO param error: ", ex);
                    }
                }
            }

            client.FacesExtractionScenario = NExtractionScenario.PhotoIdentification;

        }

        /// <summary>
        /// Enrollment capture disables liveness. Otherwise the setting value is compared
        /// case-insensitively, and an unrecognized value gives None. A missing setting is replaced
        /// by a new one, so no null is dereferenced.
        /// </summary>
        private NLivenessMode GetLivenessModeFrom()
        {
            if (isCaptureForEnroll)
            {
                return NLivenessMode.None;
            }
            var livenessLocal = NLivenessMode.None;
            var livenessSetting = DeviceSettingsUtils.GetValueFor(ServiceSettingKey.FACE_LIVENESS_MODE) ?? new ServiceSetting();

            if (string.Equals(livenessSetting.Value, "ACTIVE", StringComparison.OrdinalIgnoreCase))
            {
                livenessLocal = NLivenessMode.Active;
            }
            if (string.Equals(livenessSetting.Value, "PASSIVE", StringComparison.OrdinalIgnoreCase))
            {
                livenessLocal = NLivenessMode.Passive;
            }
            if (string.Equals(livenessSetting.Value, "PASSIVE_AND_ACTIVE", StringComparison.OrdinalIgnoreCase))
            {
                livenessLocal = NLivenessMode.PassiveAndActive;
            }
            if (string.Equals(livenessSetting.Value, "SIMPLE", StringComparison.OrdinalIgnoreCase))
            {
                livenessLocal = NLivenessMode.Simple;
            }
            if (string.Equals(livenessSetting.Value, "CUSTOM", StringComparison.OrdinalIgnoreCase))
            {
                livenessLocal = NLivenessMode.Custom;
            }
            if (string.Equals(livenessSetting.Value, "PASSIVE_WITH_BLINK", StringComparison.OrdinalIgnoreCase))
            {
                livenessLocal = NLivenessMode.PassiveWithBlink;
            }
            return livenessLocal;
        }

        /// <summary>
        /// Finalizer: saves any queued face images and disposes the client.
        /// </summary>
        ~NdmCamera()
        {
            if (_queueImages)
            {
                _faceImageLogger.SaveImageQueue(HardwareId);
            }
            _client.Dispose();
        }

        /// <summary>
        /// Signals StopCapture that the capture worker has ended.
        /// </summary>
        private void CaptureCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                _resetEvent.Set();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Forces the client's current capture without the checks that SetExtraction applies.
        /// </summary>
        void ICamera.ForceExtraction()
        {
            _client.Force();
        }
    }
}

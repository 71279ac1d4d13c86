/*
 * Adapts a networked face-and-iris capture device to the capture-device service base class.
 * Connect starts a background polling loop that, about every two seconds, reconnects the client
 * when needed using the address read from configuration, and brings the device's capture state in
 * line with the isCapturing flag that Capture and CancelCapture set. Client events feed back into
 * the service: preview frames are forwarded as PREVIEW data, and a completed capture is packed
 * into one JSON request holding iris and face images plus quality and diameter values. Errors,
 * timeouts and failures are sent as ERROR data, followed by a status update. Disconnect clears
 * isConnected and cancels the loop's token, which ends the loop and disconnects the client.
 */
using AlraTo.Client;
using AlraTo.Client.Entities;
using AlraTo.Client.Enums;
using AlraTo.Client.Events;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Dynamic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EF45ML;
using Neurotec.NCheck.PeripheralSDK;
using Point = System.Windows.Point;

namespace Neurotec.NCheck.SDK.Samples
{
    [Guid("0130A000-8261-4ECF-8C38-08D577CB2155")]
    public class EF45MLService : CaptureDeviceService
    {
        #region private members

        /// <summary>
        /// Set once a JSON result has been sent; while it is true, further completed captures are
        /// dropped until ShowResults or Capture clears it.
        /// </summary>
        bool _isWaitingForResult = false;
        string _deviceRef;
        /// <summary>
        /// Token source of the running ConnectionProc loop, or null when no loop runs, so
        /// Disconnect cancels only when there is something to cancel.
        /// </summary>
        CancellationTokenSource connectingTokenSource;
        /// <summary>
        /// Created lazily on the first connection attempt and then reused across reconnects, so its
        /// event handlers are attached only once.
        /// </summary>
        private IUMXClient _umxClient = null;
        /// <summary>
        /// Desired connection state, not the client's actual one: it is true from Connect until
        /// Disconnect, and it keeps the polling loop alive.
        /// </summary>
        private bool isConnected = false;
        /// <summary>
        /// Desired capture state; the loop starts or stops the device capture to match it, so a
        /// change takes effect on the next pass, up to about two seconds later.
        /// </summary>
        private bool isCapturing = false;
        private Point mDefaultResolution = new Point(640, 480);
        private Point mCurrentResolution = new Point(640, 640);
        /// <summary>
        /// Modality filter for the next result: FACE leaves out the iris entries, IRIS leaves out
        /// the face entry, and null keeps all of them.
        /// </summary>
        private CaptureDataType? currentCaptureType;

        #endregion

        #region Public methods

        public override string GetName()
        {
            return "EF-45ML Iris Scanner";
        }

        // Gets capture data types the device is capable of.
        public override CaptureDataType[] GetCaptureTypes()
        {
            CaptureDataType[] myTypes = new CaptureDataType[]
            {
                CaptureDataType.IRIS,
                CaptureDataType.FACE
            };
            return myTypes;
        }

        /// <summary>
        /// Reports a single size, the 640x480 default.
        /// </summary>
        public override Point[] GetImageSizes()
        {
            Point[] sizes;
            sizes = new Point[1];
            sizes[0] = mDefaultResolution;
            return sizes;
        }

        public override void ShowMessage(DisplayMessageType type, string msg)
        {
        }

        /// <summary>
        /// Clearing the wait flag lets the next completed capture be processed again.
        /// </summary>
        public override void ShowResults(string name, int inout, string time1, string time2)
        {
            _isWaitingForResult = false;
        }

        #endregion

        #region Event

        /// <summary>
        /// Handlers are attached here, and the client is created only once, so each event reaches
        /// one handler.
        /// </summary>
        private IUMXClient CreateClient()
        {
            var umxClient = new UMXClient();
            umxClient.onCaptureCompleted += Client_onCaptureCompleted;
            umxClient.onCaptureTimedOut += Client_onCaptureTimedOut;
            umxClient.onCaptureError += Client_onCaptureError;
            umxClient.onPreviewImage += Client_onPreviewImage;
            umxClient.onDisconnected += Client_onDisconnected;

            return umxClient;
        }

        private void Client_onPreviewImage(PreviewImageEventArgs previewImageEventArgs)
        {
            // Frames without a face image are ignored.
            if (previewImageEventArgs != null && previewImageEventArgs.FaceIrisCapture != null && previewImageEventArgs.FaceIrisCapture.FaceImage != null)
            {
                var drawImage = previewImageEventArgs.FaceIrisCapture.FaceImage;
                // Redraws the frame into a 24-bit RGB bitmap, whatever its source pixel format,
                // then encodes it with the source frame's format and sends the bytes as PREVIEW.
                using var targetImage = new Bitmap(drawImage.Width, drawImage.Height, PixelFormat.Format24bppRgb);
                Graphics g = Graphics.FromImage(targetImage);
                g.DrawImage(drawImage, 0, 0, drawImage.Width, drawImage.Height);
                g.Dispose();
                using (MemoryStream faceStream = new MemoryStream())
                {
                    targetImage.Save(faceStream, drawImage.RawFormat);
                    sendCapturedData(CaptureDataType.PREVIEW, faceStream.ToArray(), null, null);
                }
            }
        }

        private void Client_onDisconnected(DisconnectedEventArgs disconnectedEventArgs)
        {
            // If the service still wants a connection, the drop is reported as DISCONECTED and the
            // polling loop will reconnect; otherwise nothing reconnects, so the status is
            // NOT_READY.
            if (isConnected)
            {
                statusChanged(CaptureDeviceStatus.DISCONECTED);
            }
            else
            {
                statusChanged(CaptureDeviceStatus.NOT_READY);
            }
        }

        private void Client_onCaptureError(CaptureCompletedEventArgs eventArgs)
        {
            // Falls back to generic text when no exception message is present.
            string errorMsg = "Capture error";
            if (eventArgs != null && eventArgs.Exception != null && eventArgs.Exception.Message != null)
            {
                errorMsg = eventArgs.Exception.Message;
            }
            SendCaptuerError(errorMsg);
        }

        private void Client_onCaptureTimedOut(CaptureCompletedEventArgs eventArgs)
        {
            SendCaptuerError("Capture timeout");
        }

        private void Client_onCaptureCompleted(CaptureCompletedEventArgs captureCompletedEventArgs)
        {
            // Results that arrive when no capture is requested, or while a sent result is still
            // unanswered, are discarded, so only one request is outstanding at a time.
            if (!isCapturing || _isWaitingForResult)
            {
                return;
            }
            if (!isConnected)
            {
                SendCaptuerError("Not Connected");
                return;
            }
            if (captureCompletedEventArgs == null)
            {
                SendCaptuerError("Color lens detected");
                return;
            }

            // Data marked as not completed is rejected before any image is read.
            if (captureCompletedEventArgs.CaptureData != null && !captureCompletedEventArgs.CaptureData.Completed)
            {
                SendCaptuerError("Incomplete capture.");
                return;
            }

            if (captureCompletedEventArgs.CaptureData == null)
            {
                SendCaptuerError("Capture data is not available.");
                return;
            }
            
            try
            {
                // Initialize authentication data json object.
                var jAuthData = new JArray();

                // Parse left iris picture.
                Image leftImage = null;
                // The decoded eye image is preferred; the raw bitmap byte array is used only when
                // it is absent.
                if (captureCompletedEventArgs.CaptureData.LeftEye != null)
                {
                    leftImage = captureCompletedEventArgs.CaptureData.LeftEye;
                }
                else if (captureCompletedEventArgs.CaptureData.LeftEye8bitBmpByteArray != null)
                {
                    // The image reads from its stream for as long as it is used, so the stream stays open.
                    var imgLeftEye = new MemoryStream(captureCompletedEventArgs.CaptureData.LeftEye8bitBmpByteArray);
                    leftImage = Image.FromStream(imgLeftEye);
                }
                // Example: after Capture(FACE) no iris entry is added even if the device sent eye
                // images; after Capture(IRIS) or Capture(null) the left eye is added as image,
                // modality IRIS, position Left.
                if (leftImage != null && currentCaptureType != CaptureDataType.FACE)
                {
                    // Same 24-bit redraw as for previews; the saved bytes become the "image"
                    // value, which Newtonsoft serializes as a base64 string.
                    var leftIrisBitmap = new Bitmap(leftImage.Width, leftImage.Height, PixelFormat.Format24bppRgb);
                    Graphics graphic = Graphics.FromImage(leftIrisBitmap);
                    graphic.DrawImage(leftImage, 0, 0, leftImage.Width, leftImage.Height);
                    graphic.Dispose();
                    using (var imgLeftIrisData = new MemoryStream())
                    {
                        // Save left iris into JSON.
                        leftIrisBitmap.Save(imgLeftIrisData, leftImage.RawFormat);

                        JObject jLoFace = new JObject();
                        jLoFace.Add("image", imgLeftIrisData.ToArray());
                        jLoFace.Add("modality", "IRIS");
                        jLoFace.Add("position","Left");
                        jAuthData.Add(jLoFace);
                    }
                }

                // Parse right iris picture.
                Image rightImage = null;
                if (captureCompletedEventArgs.CaptureData.RightEye != null)
                {
                    rightImage = captureCompletedEventArgs.CaptureData.RightEye;
                }
                else if (captureCompletedEventArgs.CaptureData.RightEye8bitBmpByteArray != null)
                {
                    // The image reads from its stream for as long as it is used, so the stream stays open.
                    var imgRightEye = new MemoryStream(captureCompletedEventArgs.CaptureData.RightEye8bitBmpByteArray);
                    rightImage = Image.FromStream(imgRightEye);
                }
                if (rightImage != null && currentCaptureType != CaptureDataType.FACE)
                {

                    var rightIrisBitmap = new Bitmap(rightImage.Width, rightImage.Height, PixelFormat.Format24bppRgb);
                    Graphics graphic = Graphics.FromImage(rightIrisBitmap);
                    graphic.DrawImage(rightImage, 0, 0, rightImage.Width, rightImage.Height);
                    graphic.Dispose();
                    using (var imgRightIrisData = new MemoryStream())
                    {
                        // Save right iris into JSON.
                        rightIrisBitmap.Save(imgRightIrisData, rightImage.RawFormat);

                        JObject jRoFace = new JObject();
                        jRoFace.Add("image", imgRightIrisData.ToArray());
                        jRoFace.Add("modality","IRIS");
                        jRoFace.Add("position","Right");
                        jAuthData.Add(jRoFace);
                    }
                }

                // Parse iris off face picture.
                if (captureCompletedEventArgs.CaptureData.IrisOffFace24bitBmpByteArray != null)
                {
                    // The face bytes are passed through as received, without a redraw, and are
                    // left out only when the capture type is IRIS.
                    if (currentCaptureType != CaptureDataType.IRIS)
                    {
                        JObject jFace = new JObject();
                        jFace.Add("image", captureCompletedEventArgs.CaptureData.IrisOffFace24bitBmpByteArray);
                        jFace.Add("modality", "FACE");
                        jAuthData.Add(jFace);
                    }
                }

                // Initialize custom data.
                var jCustomData = new JObject();

                // Add left eye image quality score.
                if (captureCompletedEventArgs.CaptureData.LeftEyeImageQualityMetrics != null)
                {
                    // Each custom value is added only when its source object is present, so
                    // customdata may hold anything from no keys to all six.
                    jCustomData.Add("lefteyeimagequalityscore", captureCompletedEventArgs.CaptureData.LeftEyeImageQualityMetrics.QualityScore);
                }

                // Add right eye image quality score.
                if (captureCompletedEventArgs.CaptureData.RightEyeImageQualityMetrics != null)
                {
                    jCustomData.Add("righteyeimagequalityscore", captureCompletedEventArgs.CaptureData.RightEyeImageQualityMetrics.QualityScore);
                }

                // Add eye diameter in millimeters.
                if (captureCompletedEventArgs.CaptureData.Diameter != null)
                {
                    // Left eye iris diameter.
                    jCustomData.Add("lefteyediameter", captureCompletedEventArgs.CaptureData.Diameter.LeftIris);

                    // Left eye pupil diameter.
                    jCustomData.Add("leftpupildiameter", captureCompletedEventArgs.CaptureData.Diameter.LeftPupil);

                    // Right eye iris diameter.
                    jCustomData.Add("righteyediameter", captureCompletedEventArgs.CaptureData.Diameter.RightIris);

                    // Right eye pupil diameter.
                    jCustomData.Add("rightpupildiameter", captureCompletedEventArgs.CaptureData.Diameter.RightPupil);
                }

                // Fill out request.
                var jRequest = new JObject();
                // Resulting shape: {"authenticationdata":[...], "customdata":{...}}; the array is
                // empty when no image passed the filter.
                jRequest.Add("authenticationdata", jAuthData);
                jRequest.Add("customdata", jCustomData);

                // The flag is set before sending, so a completed event raised from then on is
                // already dropped.
                _isWaitingForResult = true;
                sendCapturedData(CaptureDataType.JSON, null, jRequest.ToString(), null);
            }
            catch (Exception ex)
            {
                // Any failure while building the images or the JSON is reported as capture error
                // text.
                SendCaptuerError(ex.Message);
            }
        }
        #endregion

        #region Base Function

        private void DoingAfterConnect()
        {
            _umxClient.GetVersion();
            _umxClient.GetRecordVersion();
            // Camera mode and the diameter setting are read first and written only when they
            // differ, so a device that is already set up receives no writes.
            if (_umxClient.GetCameraMode() != CameraMode.Both)
            {
                _umxClient.SetCameraMode(CameraMode.Both);
            }
            if (_umxClient.GetConfigInt("launcher.network.diameter") != 1)
            {
                _umxClient.SetConfigInt("launcher.network.diameter", 1);
            }
        }

        /// <summary>
        /// As an async void method it returns to Connect at the first await. Exceptions from a
        /// connect attempt are swallowed, so a failed attempt just retries on the next pass.
        /// </summary>
        private async void ConnectionProc()
        {
            if (_umxClient == null)
            {
                _umxClient = CreateClient();
            }
            // A new token per loop run; storing it lets Disconnect cancel the delay below and end
            // the loop.
            CancellationTokenSource tokenSource = new CancellationTokenSource();

            connectingTokenSource = tokenSource;
            while (isConnected && !tokenSource.Token.IsCancellationRequested)
            {
                if (!_umxClient.IsConnected())
                {
                    // The blocking connect runs on a thread-pool thread, and the configuration is
                    // read on every attempt, so a changed address is used on the next retry.
                    await Task.Run(() =>
                    {
                       
                        try
                        {
                            var config = EF45MLConfig.ReadConfig();
                            _umxClient.StealConnect(config.EF45ML_IP, "", false);
                            // Device setup, sendInfo and READY happen only after a connect
                            // succeeds.
                            if (_umxClient.IsConnected())
                            {
                                DoingAfterConnect();
                                sendInfo();
                                statusChanged(CaptureDeviceStatus.READY);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    });
                }
                if (_umxClient.IsConnected())
                {
                    if (!tokenSource.Token.IsCancellationRequested)
                    {
                        try
                        {
                            // Capture() sets isCapturing and CancelCapture() clears it; these two
                            // branches start or stop the device so that it matches.
                            if (isCapturing && !_umxClient.IsCaptureStarted())
                            {
                                StartCapture();
                                statusChanged(CaptureDeviceStatus.CAPTURING);
                            }
                            if (!isCapturing && _umxClient.IsCaptureStarted())
                            {
                                _umxClient.StopCapture();
                                statusChanged(CaptureDeviceStatus.READY);
                            }
                        }
                        catch (Exception e)
                        {
                            // Any failure while starting or stopping drops the connection; the
                            // next pass finds the client disconnected and reconnects.
                            try
                            {
                                _umxClient.Disconnect();
                                statusChanged(CaptureDeviceStatus.DISCONECTED);
                            }
                            catch (Exception e1)
                            {
                            }
                        }
                    }
                }
                try
                {
                    // Cancellation throws out of this delay; the exception is swallowed, and the
                    // loop condition then ends the loop.
                    await Task.Delay(2000, tokenSource.Token);
                }
                catch (Exception e)
                {
                }
            }
            try
            {
                // Teardown after the loop: the client is disconnected if it is still connected,
                // and the stored token source is then cleared.
                if (_umxClient.IsConnected())
                {
                    _umxClient.Disconnect();
                }
                await Task.Delay(2000, tokenSource.Token);
            }
            catch (Exception e)
            {

            }
            connectingTokenSource = null;
        }

        /// <summary>
        /// The client's data flags are set again before every start.
        /// </summary>
        private void StartCapture()
        {
            _umxClient.RawData = true;
            _umxClient.ImageData = true;
            _umxClient.YUVSub2Mode = true;
            _umxClient.FaceYUVSub2Mode = true;
            _umxClient.PreviewData = true;

            try
            {
                _umxClient.StartCapture(false, false, true, false, true, false);
                statusChanged(CaptureDeviceStatus.CAPTURING);
            }
            catch (AlraTo.Client.DeviceInvalidOperationException e)
            {
                // If the device rejects the start as an invalid operation, it is stopped, paused
                // for 10 ms and started once more; a second failure propagates to the loop, which
                // disconnects.
                _umxClient.StopCapture();
                System.Threading.Thread.Sleep(10);
                _umxClient.StartCapture(false, false, true, false, true, false);
                statusChanged(CaptureDeviceStatus.CAPTURING);
            }
        }

        /// <summary>
        /// Only the first call starts the loop; later calls, while isConnected is true, just report
        /// the status again from the client's current state.
        /// </summary>
        public override void Connect()
        {
            _deviceRef = GetDeviceRef();

            if (!isConnected)
            {
                isConnected = true;
                ConnectionProc();
            }
            else
            {
                // Status priority: CAPTURING, then READY, then DISCONECTED; when no client exists
                // yet, nothing is reported.
                if (_umxClient != null && _umxClient.IsCaptureStarted())
                {
                    statusChanged(CaptureDeviceStatus.CAPTURING);
                }
                else if (_umxClient != null && _umxClient.IsConnected())
                {
                    statusChanged(CaptureDeviceStatus.READY);
                }
                else if (_umxClient != null && !_umxClient.IsConnected())
                {
                    statusChanged(CaptureDeviceStatus.DISCONECTED);
                }
            }
        }

        /// <summary>
        /// As an async void method it returns to its caller at once; awaiting both steps keeps the
        /// order: ERROR data first, then the status.
        /// </summary>
        private async void SendCaptuerError(string msg)
        {
            await Task.Run(() =>
            {
                sendCapturedData(CaptureDataType.ERROR, null, msg, null);
            });
            await Task.Run(() =>
            {
                // READY when connected, DISCONECTED when the client exists but is not connected,
                // NOT_READY when there is no client.
                if (_umxClient != null && _umxClient.IsConnected())
                {
                    statusChanged(CaptureDeviceStatus.READY);
                }
                else if (_umxClient != null && !_umxClient.IsConnected())
                {
                    statusChanged(CaptureDeviceStatus.DISCONECTED);
                }
                else if (_umxClient == null)
                {
                    statusChanged(CaptureDeviceStatus.NOT_READY);
                }
            });
        }

        /// <summary>
        /// Only records the request, and the polling loop starts the device capture. Clearing the
        /// wait flag lets a new result through even if the previous one was never answered.
        /// </summary>
        public override void Capture(CaptureDataType? dataType, Point resolution)
        {
            isCapturing = true;
            _isWaitingForResult = false;
            currentCaptureType = dataType;
            mCurrentResolution = resolution;
        }

        public override void CancelCapture(CaptureDataType? dataType)
        {
            try
            {
                // The loop stops the device capture on its next pass.
                isCapturing = false;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        public override void Disconnect()
        {
            // Clearing the flag first makes the loop condition false; cancelling then wakes the
            // pending delay so the loop exits at once instead of after it.
            isConnected = false;
            if (connectingTokenSource != null)
            {
                connectingTokenSource.Cancel();
            }

        }

        public override void Configure(string devRef)
        {
            // Opens the configuration window modally.
            ConfigWindow xControl = new ConfigWindow();
            xControl.ShowDialog();
        }
        #endregion
    }
}

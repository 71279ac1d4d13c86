/*
 * Polls a capture device on a BackgroundWorker thread for finished biometric records. It turns
 * each record's base64 eye and face images into BMP bytes and System.Drawing images, and packs
 * them with quality, feature and sensor values into a CaptureCompletedEventArgs. DoWork loops
 * every 10 ms: it streams preview frames through PreviewImageEvent, polls for records on every
 * fifth pass, raises TimeOutEvent once the timeout in seconds passes, and returns as soon as a
 * record set arrives. Image bytes go through generateBmpFromBase64, which may convert a YUV buffer
 * via rotateLeftYUVSub2toBMP24_PC and then flip rows with doVerticalFlip. The constructor does not
 * set the public _cameraOperations field, which preview polling and the YUV mode flags read, so it
 * is assigned before the worker runs; the built result is read through the
 * CaptureCompletedEventArgs property.
 */
using AlraTo.Client.Entities;
using AlraTo.Client.Enums;
using AlraTo.Client.Events;
using AlraTo.Client.Operators;
using AlraTo.Client.Packets;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;

namespace AlraTo.Client
{
    internal class CaptureThread : BackgroundWorker
    {
        /// <summary>
        /// Consecutive failed record polls. A failure with the count at 0, 1 or 2 sleeps and
        /// increments it, and the fourth failure in a row finds 3 and throws. The count is reset
        /// only by a poll that succeeds and finds no records, and it is not reset when a new run
        /// starts.
        /// </summary>
        int _retryBioCount = 0;
        /// <summary>
        /// Same retry rule as _retryBioCount, for preview fetches; any preview fetch that does not
        /// throw resets it.
        /// </summary>
        int _retryPrevCount = 0;

        /// <summary>
        /// EF70 decodes its iris-off-face and far-off-face images straight from base64 with no YUV
        /// check and no flip; other models send those through generateBmpFromBase64.
        /// </summary>
        private DeviceModel _deviceModel = DeviceModel.EF45NC;

        /// <summary>
        /// When true, every image passed through generateBmpFromBase64 has its BMP rows reversed by
        /// doVerticalFlip.
        /// </summary>
        public bool _verticalFlip = true;

        /// <summary>
        /// Not set by the constructor; read by preview fetches and for the YUVSub2Mode and
        /// FaceYUVSub2Mode flags of non-EF70 face images.
        /// </summary>
        public CameraOperations _cameraOperations;
        private BiometricOperations _biometricOperations;
        private DeviceInfoOperations _deviceInfoOperations;

        /// <summary>
        /// Replaced by a new instance at the start of each processBiometricData call, so it holds
        /// only the last record handled.
        /// </summary>
        private CaptureCompletedEventArgs _captureCompletedEventArgs;

        /// <summary>
        /// When true, the BMP byte arrays are stored in CaptureData; _imageData below controls
        /// separately whether Image objects are also built from them, and either can be off without
        /// affecting the other.
        /// </summary>
        public bool _rawData = true;
        public bool _imageData = true;

        /// <summary>
        /// When true, DoWork fetches a preview frame on every 10 ms pass, not only on the
        /// record-poll passes.
        /// </summary>
        public bool _previewData = true;

        #region Events
        /// <summary>
        /// Invoked from DoWork, so handlers run on the worker's thread pool thread, not on the
        /// thread that started the worker.
        /// </summary>
        internal delegate void PreviewImageEventHandler(PreviewImageEventArgs previewImageEventArgs);
        internal event PreviewImageEventHandler PreviewImageEvent;
        /// <summary>
        /// Raised once by the DoWork timeout check and also by processBiometricData when the device
        /// reports "Enroll timeout"; handlers run on the worker thread.
        /// </summary>
        internal delegate void TimeOutEventHandler();
        internal event TimeOutEventHandler TimeOutEvent;
        #endregion

        /// <summary>
        /// When set, a record set that arrives is deleted from the device without being processed
        /// and the run ends with Result false.
        /// </summary>
        public bool IsManualStopCapture { get; set; }

        /// <summary>
        /// Wires DoWork to this instance's own handler; the worker starts only when a caller runs
        /// it with an int timeout argument.
        /// </summary>
        internal CaptureThread(BiometricOperations biometricOperations, DeviceInfoOperations deviceInfoOperations, DeviceModel deviceModel)
        {
            _biometricOperations = biometricOperations;
            _deviceInfoOperations = deviceInfoOperations;
            _deviceModel = deviceModel;
            DoWork += _backgroundWorker_DoWork;
        }

        /// <summary>
        /// Result is true only when processBiometricData finishes a record; it is false on timeout,
        /// manual stop, a failed image or cancellation. The loop exits by return once records
        /// arrive, by exception after repeated failures, or on cancellation.
        /// </summary>
        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Read once per run; the version picks which fetch call the poll uses.
            int nVersion = _biometricOperations.GetBiometricDataVersion();

            BackgroundWorker worker = sender as BackgroundWorker;
            // The argument is unboxed as an int number of seconds, so anything else throws here;
            // zero or less turns the timeout check off.
            int captureTimeout = (int)e.Argument;

            TimeSpan timeoutSpan = TimeSpan.FromSeconds(captureTimeout);
            Stopwatch stopWatch = Stopwatch.StartNew();
            int waitMillisecond = 10;
            // 50 / 10 = 5 passes between polls. The counter is decremented before the test, so the
            // first poll runs on the fifth pass, about 50 ms in plus the time spent on previews.
            int nCaptureWaitMaxCount = 50 / waitMillisecond;
            int nCount = 0;

            while (!worker.CancellationPending)
            {
                if (--nCaptureWaitMaxCount == 0)
                {
                    nCaptureWaitMaxCount = 50 / waitMillisecond;
                    try
                    {
                        CommonCollectionResponseData<BiometricData> commonResponse = null;
                        // Versions 0, 1 and 2 map to their own calls; any other value, negatives
                        // included, falls back to the version 2 call.
                        if (nVersion == 0)
                            commonResponse = _biometricOperations.GetBiometricData();
                        else if (nVersion ==1)
                            commonResponse = _biometricOperations.GetBiometricDataVer1();
                        else if (nVersion == 2)
                            commonResponse = _biometricOperations.GetBiometricDataVer2();
                        else
                            commonResponse = _biometricOperations.GetBiometricDataVer2();

                        // Only Items[0] is processed. Any exception thrown while processing it,
                        // such as a bad base64 string or an unparsable Timestamp, falls into the
                        // catch below as a failed poll and skips the delete loop.
                        if (commonResponse != null && commonResponse.Items != null && commonResponse.Items.Length > 0)
                        {
                            if (IsManualStopCapture)
                            {
                                e.Result = false;
                            }
                            else
                                processBiometricData(e, commonResponse.Items[0]);

                            // Every returned record is deleted by its EncounterId, the unprocessed
                            // ones included, before the run ends.
                            for (int i = 0; i < commonResponse.Items.Length; i++)
                            {
                                _biometricOperations.DeleteBiometricData(commonResponse.Items[i].EncounterId);
                            }

                            // Leaves e.Cancel false, so the completed event reports a finished run
                            // with whatever Result processing set.
                            return;
                        }

                        // Reached only after a poll that did not throw and found no records.
                        _retryBioCount = 0;
                    }
                    catch
                    {
                        // An exception thrown out of DoWork is reported by BackgroundWorker as the
                        // Error of the completed event rather than reaching the caller directly.
                        if (_retryBioCount > 2)
                        {
                            e.Cancel = true;
                            e.Result = false;
                            throw new Exception("Captured images cannot be properly retrieved from the device.");
                        }

                        // The one-second pause stalls the whole loop, previews included, before
                        // the next pass.
                        Thread.Sleep(1000);

                        _retryBioCount++;
                    }
                }

                if(_previewData)
                {
                    try
                    {
                        var preview = _cameraOperations.GetPreviewData();
                        // A null preview raises no event but still counts as a success and resets
                        // _retryPrevCount.
                        if (preview != null)
                        {
                            PreviewImageEventArgs previewImageEventArgs = new PreviewImageEventArgs();
                            previewImageEventArgs.FaceIrisCapture = preview;

                            PreviewImageEvent?.Invoke(previewImageEventArgs);
                        }
                        _retryPrevCount = 0;
                    }
                    catch
                    {
                        if (_retryPrevCount > 2)
                        {
                            e.Cancel = true;
                            e.Result = false;
                            throw new Exception("Captured images cannot be properly retrieved from the device.");
                        }

                        Thread.Sleep(1000);

                        _retryPrevCount++;
                    }
                }

                Thread.Sleep(waitMillisecond);

                // nCount limits the timeout to a single event. The loop keeps running afterwards,
                // so polling continues until the caller cancels, and a record that arrives later
                // is still processed and can set Result back to true. With a timeout of 10, the
                // event fires on the first pass after 10 s have elapsed.
                if (captureTimeout > 0 && stopWatch.Elapsed > timeoutSpan && nCount == 0)
                {
                    nCount++;
                    
                    e.Result = false;
                    TimeOutEvent?.Invoke();
                }
            }

            // Reached only once CancellationPending is set; Cancel = true makes the completed
            // event report the run as cancelled.
            e.Result = false;
            e.Cancel = true;
            
        }
        /// <summary>
        /// Normalizes a decoded image buffer to a BMP or to null. A buffer ending in the two tag
        /// bytes 0x59 0x55 is a raw YUV frame whose last 56 bytes are a 54-byte BMP header plus the
        /// tag. One starting with 0x42 0x4D is already a BMP and is left alone, and anything else
        /// becomes null.
        /// </summary>
        private void doCheckYUVSub2AndGenerateBmp(ref byte[] tmp)
        {

            if (tmp == null)
                return;
            if (tmp[tmp.Length - 2] == 0x59 && tmp[tmp.Length - 1] == 0x55)
            {
                // Width and height are the header's little-endian 32-bit fields at offsets 18 and
                // 22. A top byte of 0x80 or more wraps the int to a negative value, which the
                // range check below rejects.
                int imageSttOffsetInPacket = tmp.Length - 56;

                int targetImageWidth = tmp[imageSttOffsetInPacket + 18] + (tmp[imageSttOffsetInPacket + 18 + 1] * 256) + (tmp[imageSttOffsetInPacket + 18 + 2] * 256 * 256) + (tmp[imageSttOffsetInPacket + 18 + 3] * 256 * 256 * 256);
                int targetImageHeight = tmp[imageSttOffsetInPacket + 22] + (tmp[imageSttOffsetInPacket + 22 + 1] * 256) + (tmp[imageSttOffsetInPacket + 22 + 2] * 256 * 256) + (tmp[imageSttOffsetInPacket + 22 + 3] * 256 * 256 * 256);

                // Sizes beyond 720 wide or 960 tall are refused by setting the buffer to null,
                // which the caller turns into Result false.
                if (targetImageWidth < 0 || targetImageWidth > 720 || targetImageHeight < 0 || targetImageHeight > 960)
                {
                    tmp = null;
                    return;
                }

                // 24-bit pixels are packed at width * 3 bytes per row after the 54-byte header;
                // for 640 x 480 that is 54 + 921600 = 921654 bytes.
                byte[] dstBMPbuffer = new byte[54 + targetImageWidth * targetImageHeight * 3];
                // The conversion reads its header copy at offset width * height. That is the same
                // place as Length - 56 only when the frame holds exactly width * height sample
                // bytes before the header and tag.
                rotateLeftYUVSub2toBMP24_PC(tmp, dstBMPbuffer, targetImageWidth, targetImageHeight);
                tmp = dstBMPbuffer;
            }
            else if (tmp[0] == 0x42 && tmp[1] == 0x4D)
            { // bmp file
                return;
            }
            else
            {
                tmp = null;
            }
        }

        /// <summary>
        /// Reverses the row order of a BMP in place, turning a bottom-up bitmap top-down and the
        /// reverse. Header fields come from the BMP offsets: pixel data start at 10, width at 18,
        /// height at 22 and bits per pixel at 28. A buffer under 30 bytes cannot hold them and
        /// becomes null.
        /// </summary>
        private void doVerticalFlip(ref byte[] tmp)
        {
            if (tmp == null)
                return;
            if (tmp.Length < 30)
            {
                tmp = null;
                return;
            }
            int w = tmp[18] + (tmp[18 + 1] * 256) + (tmp[18 + 2] * 256 * 256) + (tmp[18 + 3] * 256 * 256 * 256);
            int h = tmp[22] + (tmp[22 + 1] * 256) + (tmp[22 + 2] * 256 * 256) + (tmp[22 + 3] * 256 * 256 * 256);
            int startBMPHeadPos = tmp[10] + (tmp[10 + 1] * 256) + (tmp[10 + 2] * 256 * 256) + (tmp[10 + 3] * 256 * 256 * 256);
            int off = (ushort)(tmp[28] + (tmp[29] * 256));
            // Bytes per row, padded to a multiple of 4. For example, 24 bits gives a 640-pixel row
            // of 640 * 3 = 1920 bytes.
            long rowBytes = ((long)w * off + 31) / 32 * 4;
            int rowwidth = (int)rowBytes;
            // The bounds check runs only when there is at least one pair of rows to swap. For an
            // 8-bit 640 x 480 image rowBytes is (5120 + 31) / 32 * 4 = 640, so the data needs
            // offset + 480 * 640 = offset + 307200 bytes, and a shorter buffer becomes null. A
            // negative height or a height of 1 skips both the check and the swap.
            if (h / 2 > 0 && rowBytes > 0 &&
                (startBMPHeadPos < 0 || startBMPHeadPos + (long)h * rowBytes > tmp.Length))
            {
                tmp = null;
                return;
            }
            // Row i is swapped with row h - 1 - i byte by byte; for odd heights the middle row
            // stays put.
            for (int i = 0; i < h / 2; i++)
            {
                for (int j = 0; j < rowwidth; j++)
                {
                    byte tmpBuffer = tmp[startBMPHeadPos + j + (h - i - 1) * rowwidth];
                    tmp[startBMPHeadPos + j + (h - i - 1) * rowwidth] = tmp[startBMPHeadPos + j + i * rowwidth];
                    tmp[startBMPHeadPos + j + i * rowwidth] = tmpBuffer;
                }
            }
        }

        /// <summary>
        /// Decodes a base64 image, optionally converts a YUV frame, then optionally flips it. A
        /// null or empty string returns null without touching e.Result, while any later null sets
        /// e.Result to false, which processBiometricData relies on when it returns early. Invalid
        /// base64 makes Convert.FromBase64String throw FormatException.
        /// </summary>
        private byte[] generateBmpFromBase64(ref DoWorkEventArgs e, string base64, bool checkYUVSub2 = false)
        {
            if (base64 == null || base64.Length <= 0)
                return null;

            byte[] tmp = Convert.FromBase64String(base64);

            if(checkYUVSub2)
                doCheckYUVSub2AndGenerateBmp(ref tmp);

            // The flip runs after the YUV step, so converted frames are flipped too when
            // _verticalFlip is on.
            if(_verticalFlip)
                doVerticalFlip(ref tmp);

            if (tmp == null)
                e.Result = false;

            return tmp;
        }

        /// <summary>
        /// Returns null for empty input or any decode failure, so an Image field can be null while
        /// the matching byte array is set.
        /// </summary>
        private Image generateImageFromByteArr(byte[] arr)
        {
            if (arr == null || arr.Length == 0)
                return null;

            try
            {
                // The stream is not disposed; Image.FromStream needs the stream to stay open for
                // the life of the image.
                var memoryStream = new MemoryStream(arr);
                {
                    var image = Image.FromStream(memoryStream);
                    return image;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a fresh CaptureCompletedEventArgs from one record and sets e.Result. Each image
        /// section that fails to convert returns at once with Result false, leaving the args filled
        /// only up to that point. Only a run through to the end sets Result to true.
        /// </summary>
        private void processBiometricData(DoWorkEventArgs e, BiometricData biometricData)
        {
            _captureCompletedEventArgs = new CaptureCompletedEventArgs();
            _captureCompletedEventArgs.CaptureData.Completed = true;
            _captureCompletedEventArgs.CaptureData.EncounterId = biometricData.EncounterId;
            // DateTime.Parse uses the current culture and throws on text it cannot read, which the
            // DoWork catch counts as a failed poll.
            _captureCompletedEventArgs.CaptureData.Timestamp = DateTime.Parse(biometricData.Timestamp);
            _captureCompletedEventArgs.CaptureData.SerialNumber = biometricData.SerialNumber;

            // Eye images never take the YUV check; they only go through base64 decoding and the
            // optional flip.
            if (biometricData.LeftEye != null && biometricData.LeftEye.Length > 0)
            {
                byte[] leftEyeBmpByteArray = generateBmpFromBase64(ref e, biometricData.LeftEye);
                if (leftEyeBmpByteArray == null)
                    return;

                if (_rawData)
                    _captureCompletedEventArgs.CaptureData.LeftEye8bitBmpByteArray = leftEyeBmpByteArray;

                if(_imageData)
                    _captureCompletedEventArgs.CaptureData.LeftEye = generateImageFromByteArr(leftEyeBmpByteArray);

                _captureCompletedEventArgs.CaptureData.LeftEyeImageQualityMetrics = new ImageQualityMetrics(biometricData.LeftEyeUsableIrisArea, biometricData.LeftEyeQualityScore, biometricData.LeftEyeQualityOk);
                _captureCompletedEventArgs.CaptureData.LeftEyeDuplicateUUID = biometricData.LeftEyeDuplicateUUID;
            }

            if (biometricData.RightEye != null && biometricData.RightEye.Length > 0)
            {
                byte[] rightEyeBmpByteArray = generateBmpFromBase64(ref e, biometricData.RightEye);
                if (rightEyeBmpByteArray == null)
                    return;

                if (_rawData)
                    _captureCompletedEventArgs.CaptureData.RightEye8bitBmpByteArray = rightEyeBmpByteArray;

                if (_imageData)
                    _captureCompletedEventArgs.CaptureData.RightEye = generateImageFromByteArr(rightEyeBmpByteArray);

                _captureCompletedEventArgs.CaptureData.RightEyeImageQualityMetrics = new ImageQualityMetrics(biometricData.RightEyeUsableIrisArea, biometricData.RightEyeQualityScore, biometricData.RightEyeQualityOk);
                _captureCompletedEventArgs.CaptureData.RightEyeDuplicateUUID = biometricData.RightEyeDuplicateUUID;
            }

            // Built even when both eye templates are null or empty; the strings are passed through
            // unchanged.
            _captureCompletedEventArgs.CaptureData.EnrolTemplate = CreateEnrolTemplate(biometricData.LeftEyeEnrolTemplate, biometricData.RightEyeEnrolTemplate);

            if (biometricData.IrisOffFace != null && biometricData.IrisOffFace.Length > 0)
            {
                // EF70 images are used as decoded, with no YUV conversion or flip; other models
                // use the camera's YUVSub2Mode flag for this image.
                if (_deviceModel == DeviceModel.EF70)
                {
                    byte[] irisOffFaceBmpByteArray = Convert.FromBase64String(biometricData.IrisOffFace);
                    if (irisOffFaceBmpByteArray == null)
                        return;

                    if (_rawData)
                        _captureCompletedEventArgs.CaptureData.IrisOffFace24bitBmpByteArray = irisOffFaceBmpByteArray;

                    if (_imageData)
                        _captureCompletedEventArgs.CaptureData.IrisOffFace = generateImageFromByteArr(irisOffFaceBmpByteArray);
                }
                else
                {
                    byte[] irisOffFaceBmpByteArray = generateBmpFromBase64(ref e, biometricData.IrisOffFace, _cameraOperations.YUVSub2Mode);
                    if (irisOffFaceBmpByteArray == null)
                        return;

                    if (_rawData)
                        _captureCompletedEventArgs.CaptureData.IrisOffFace24bitBmpByteArray = irisOffFaceBmpByteArray;

                    if (_imageData)
                        _captureCompletedEventArgs.CaptureData.IrisOffFace = generateImageFromByteArr(irisOffFaceBmpByteArray);
                }
            }


            // Feature info and the enrol feature are set only when the feature string is
            // non-empty, while the duplicate UUID below is copied in every case.
            if(!string.IsNullOrEmpty(biometricData.IrisOffFaceFeature))
            {
                _captureCompletedEventArgs.CaptureData.IrisOffFaceFeatureInfo = new FaceFeatureInfo(
                    biometricData.IrisOffFaceEyeWidth,
                    biometricData.IrisOffFaceFeatureSize,
                    biometricData.IrisOffFaceFrontalFaceScore,
                    biometricData.IrisOffFaceLeftEyeX,
                    biometricData.IrisOffFaceRightEyeX,
                    biometricData.IrisOffFaceRoll,
                    biometricData.IrisOffFaceScore,
                    biometricData.IrisOffFaceLEDState,
                    biometricData.IrisOffFaceAlgoVersion);
                _captureCompletedEventArgs.CaptureData.EnrolIrisOffFaceFeature = CreateEnrolFaceFeature(biometricData.IrisOffFaceFeature);
            }
            _captureCompletedEventArgs.CaptureData.IrisOffFaceDuplicateUUID = biometricData.IrisOffFaceDuplicateUUID;

            if (biometricData.FarOffFace != null && biometricData.FarOffFace.Length > 0)
            {
                if (_deviceModel == DeviceModel.EF70)
                {
                    byte[] farOffFaceBmpByteArray = Convert.FromBase64String(biometricData.FarOffFace);
                    if (farOffFaceBmpByteArray == null)
                        return;
                    if (_rawData)
                        _captureCompletedEventArgs.CaptureData.FarOffFace24bitBmpByteArray = farOffFaceBmpByteArray;

                    if (_imageData)
                        _captureCompletedEventArgs.CaptureData.FarOffFace = generateImageFromByteArr(farOffFaceBmpByteArray);
                }
                else
                {
                    // Far-off-face images on non-EF70 models use FaceYUVSub2Mode rather than the
                    // iris YUVSub2Mode flag.
                    byte[] farOffFaceBmpByteArray = generateBmpFromBase64(ref e, biometricData.FarOffFace, _cameraOperations.FaceYUVSub2Mode);
                    if (farOffFaceBmpByteArray == null)
                        return;
                    if (_rawData)
                        _captureCompletedEventArgs.CaptureData.FarOffFace24bitBmpByteArray = farOffFaceBmpByteArray;

                    if (_imageData)
                        _captureCompletedEventArgs.CaptureData.FarOffFace = generateImageFromByteArr(farOffFaceBmpByteArray);
                }
            }


            if (!string.IsNullOrEmpty(biometricData.FarOffFaceFeature))
            {
                _captureCompletedEventArgs.CaptureData.FarOffFaceFeatureInfo = new FaceFeatureInfo(
                biometricData.FarOffFaceEyeWidth,
                biometricData.FarOffFaceFeatureSize,
                biometricData.FarOffFaceFrontalFaceScore,
                biometricData.FarOffFaceLeftEyeX,
                biometricData.FarOffFaceRightEyeX,
                biometricData.FarOffFaceRoll,
                biometricData.FarOffFaceScore,
                biometricData.FarOffFaceLEDState,
                    biometricData.FarOffFaceAlgoVersion);

                _captureCompletedEventArgs.CaptureData.EnrolFarOffFaceFeature = CreateEnrolFaceFeature(biometricData.FarOffFaceFeature);
            }
            _captureCompletedEventArgs.CaptureData.FarOffFaceDuplicateUUID = biometricData.FarOffFaceDuplicateUUID;

            // A non-null but empty FarOnFace skips the image yet still sets feature data and the
            // duplicate UUID.
            if (biometricData.FarOnFace != null)
            {
                if (biometricData.FarOnFace.Length > 0)
                {
                    byte[] farOnFaceBmpByteArray = generateBmpFromBase64(ref e, biometricData.FarOnFace);
                    if (farOnFaceBmpByteArray == null)
                        return;

                    if (_rawData)
                        _captureCompletedEventArgs.CaptureData.FarOnFace8bitBmpByteArray = farOnFaceBmpByteArray;

                    if (_imageData)
                        _captureCompletedEventArgs.CaptureData.FarOnFace = generateImageFromByteArr(farOnFaceBmpByteArray);
                }

                if (!string.IsNullOrEmpty(biometricData.FarOnFaceFeature))
                {
                    _captureCompletedEventArgs.CaptureData.FarOnFaceFeatureInfo = new FaceFeatureInfo(
                    biometricData.FarOnFaceEyeWidth,
                    biometricData.FarOnFaceFeatureSize,
                    biometricData.FarOnFaceFrontalFaceScore,
                    biometricData.FarOnFaceLeftEyeX,
                    biometricData.FarOnFaceRightEyeX,
                    biometricData.FarOnFaceRoll,
                    biometricData.FarOnFaceScore,
                    biometricData.FarOnFaceLEDState,
                        biometricData.FarOnFaceAlgoVersion);
                    _captureCompletedEventArgs.CaptureData.EnrolFarOnFaceFeature = CreateEnrolFaceFeature(biometricData.FarOnFaceFeature);
                }
                _captureCompletedEventArgs.CaptureData.FarOnFaceDuplicateUUID = biometricData.FarOnFaceDuplicateUUID;
            }

            // Near-off-face images use FaceYUVSub2Mode for every model, with no EF70 branch.
            // Unlike the far sections, feature info and the enrol feature are set whenever the
            // image is present, even with an empty feature string, which yields an
            // EnrolFaceFeature holding null bytes.
            if (biometricData.NearOffFace != null && biometricData.NearOffFace.Length > 0)
            {
                byte[] nearOffFaceBmpByteArray = generateBmpFromBase64(ref e, biometricData.NearOffFace, _cameraOperations.FaceYUVSub2Mode);
                if (nearOffFaceBmpByteArray == null)
                    return;
                if (_rawData)
                    _captureCompletedEventArgs.CaptureData.NearOffFace24bitBmpByteArray = nearOffFaceBmpByteArray;

                if (_imageData)
                    _captureCompletedEventArgs.CaptureData.NearOffFace = generateImageFromByteArr(nearOffFaceBmpByteArray);

                _captureCompletedEventArgs.CaptureData.NearOffFaceFeatureInfo = new FaceFeatureInfo(
                biometricData.NearOffFaceEyeWidth,
                biometricData.NearOffFaceFeatureSize,
                biometricData.NearOffFaceFrontalFaceScore,
                biometricData.NearOffFaceLeftEyeX,
                biometricData.NearOffFaceRightEyeX,
                biometricData.NearOffFaceRoll,
                biometricData.NearOffFaceScore,
                biometricData.NearOffFaceLEDState,
                    biometricData.NearOffFaceAlgoVersion);

                _captureCompletedEventArgs.CaptureData.EnrolNearOffFaceFeature = CreateEnrolFaceFeature(biometricData.NearOffFaceFeature);
                _captureCompletedEventArgs.CaptureData.NearOffFaceDuplicateUUID = biometricData.NearOffFaceDuplicateUUID;
            }

            if (biometricData.NearOnFace != null && biometricData.NearOnFace.Length > 0)
            {
                
                byte[] nearOnFaceBmpByteArray = generateBmpFromBase64(ref e, biometricData.NearOnFace);
                if (nearOnFaceBmpByteArray == null)
                    return;
                if (_rawData)
                    _captureCompletedEventArgs.CaptureData.NearOnFace8bitBmpByteArray = nearOnFaceBmpByteArray;

                if (_imageData)
                    _captureCompletedEventArgs.CaptureData.NearOnFace = generateImageFromByteArr(nearOnFaceBmpByteArray);

                _captureCompletedEventArgs.CaptureData.NearOnFaceFeatureInfo = new FaceFeatureInfo(
                biometricData.NearOnFaceEyeWidth,
                biometricData.NearOnFaceFeatureSize,
                biometricData.NearOnFaceFrontalFaceScore,
                biometricData.NearOnFaceLeftEyeX,
                biometricData.NearOnFaceRightEyeX,
                biometricData.NearOnFaceRoll,
                biometricData.NearOnFaceScore,
                biometricData.NearOnFaceLEDState,
                    biometricData.NearOnFaceAlgoVersion);

                _captureCompletedEventArgs.CaptureData.EnrolNearOnFaceFeature = CreateEnrolFaceFeature(biometricData.NearOnFaceFeature);
                _captureCompletedEventArgs.CaptureData.NearOnFaceDuplicateUUID = biometricData.NearOnFaceDuplicateUUID;
            }

            _captureCompletedEventArgs.CaptureData.ErrorMessage = biometricData.ErrorMessage;
            // The match is exact and case-sensitive. The images above are already stored, but
            // RecordVersion, temperature and the later fields stay unset, and Result ends false.
            if (biometricData.ErrorMessage == "Enroll timeout")
            {
                TimeOutEvent?.Invoke();
                e.Result = false;
                return ;
            }


                

            _captureCompletedEventArgs.CaptureData.RecordVersion = biometricData.RecordVersion;

            // A missing temperature is stored as 0.
            if (string.IsNullOrEmpty(biometricData.Temperature))
            {
                _captureCompletedEventArgs.CaptureData.Temperature = 0;
            }
            else
            {
                // A comma decimal separator becomes a dot before parsing, so "36,5" is read as
                // "36.5". float.Parse uses the invariant culture and throws on text it cannot
                // read.
                if (biometricData.Temperature.IndexOf(",") >= 0)
                {
                    biometricData.Temperature = biometricData.Temperature.Replace(",", ".");
                }
                _captureCompletedEventArgs.CaptureData.Temperature = float.Parse(biometricData.Temperature, System.Globalization.CultureInfo.InvariantCulture);
            }

            _captureCompletedEventArgs.CaptureData.TemperatureAlarm = biometricData.TemperatureAlarm;
            _captureCompletedEventArgs.CaptureData.MaskDetection = biometricData.MaskDetection;

            // Diameter and the two JPEG info objects are always created, even when the record
            // carries default values.
            _captureCompletedEventArgs.CaptureData.Diameter = new DiameterInfo();
            _captureCompletedEventArgs.CaptureData.Diameter.LeftIris = biometricData.LeftIrisDiameter;
            _captureCompletedEventArgs.CaptureData.Diameter.LeftPupil = biometricData.LeftPupilDiameter;
            _captureCompletedEventArgs.CaptureData.Diameter.RightIris = biometricData.RightIrisDiameter;
            _captureCompletedEventArgs.CaptureData.Diameter.RightPupil = biometricData.RightPupilDiameter;

            _captureCompletedEventArgs.CaptureData.LastOffExposure = biometricData.LastOffExposure;
            _captureCompletedEventArgs.CaptureData.Wide12Image = biometricData.Wide12Image;

            _captureCompletedEventArgs.CaptureData.IrisFaceJpgInfo = new IrisFaceJpegInfo();
            _captureCompletedEventArgs.CaptureData.IrisFaceJpgInfo.X = biometricData.IrisFaceJpgImageX;
            _captureCompletedEventArgs.CaptureData.IrisFaceJpgInfo.Y = biometricData.IrisFaceJpgImageY;
            _captureCompletedEventArgs.CaptureData.IrisFaceJpgInfo.Width = biometricData.IrisFaceJpgImageWidth;
            _captureCompletedEventArgs.CaptureData.IrisFaceJpgInfo.Height = biometricData.IrisFaceJpgImageHeight;

            _captureCompletedEventArgs.CaptureData.IrisFaceJpgRoi = new IrisFaceJpegRoi();
            _captureCompletedEventArgs.CaptureData.IrisFaceJpgRoi.X1 = biometricData.IrisFaceJpgRoiX1;
            _captureCompletedEventArgs.CaptureData.IrisFaceJpgRoi.X2 = biometricData.IrisFaceJpgRoiX2;
            _captureCompletedEventArgs.CaptureData.IrisFaceJpgRoi.Y1 = biometricData.IrisFaceJpgRoiY1;
            _captureCompletedEventArgs.CaptureData.IrisFaceJpgRoi.Y2 = biometricData.IrisFaceJpgRoiY2;
            _captureCompletedEventArgs.CaptureData.IrisFaceJpgRoi.Width = biometricData.IrisFaceJpgRoiWidth;
            _captureCompletedEventArgs.CaptureData.IrisFaceJpgRoi.Height = biometricData.IrisFaceJpgRoiHeight;

            _captureCompletedEventArgs.CaptureData.FaceFarOffJpgInfo = new FaceFarOffJpegInfo();
            _captureCompletedEventArgs.CaptureData.FaceFarOffJpgInfo.X = biometricData.FaceFarOffJpgImageX;
            _captureCompletedEventArgs.CaptureData.FaceFarOffJpgInfo.Y = biometricData.FaceFarOffJpgImageY;
            _captureCompletedEventArgs.CaptureData.FaceFarOffJpgInfo.Width = biometricData.FaceFarOffJpgImageWidth;
            _captureCompletedEventArgs.CaptureData.FaceFarOffJpgInfo.Height = biometricData.FaceFarOffJpgImageHeight;

            // Reached only when no image section failed and no enroll timeout was reported.
            e.Result = true;
        }

        /// <summary>
        /// Null until the first record is processed; after a failed run it may hold a partly filled
        /// result.
        /// </summary>
        internal CaptureCompletedEventArgs CaptureCompletedEventArgs
        {
            get { return _captureCompletedEventArgs; }
        }

        private bool streamingMode;

        public bool StreamingMode
        {
            get { return streamingMode; }
            set { streamingMode = value; }
        }

        /// <summary>
        /// Both base64 strings are handed to EnrolTemplate unchanged, null included.
        /// </summary>
        internal EnrolTemplate CreateEnrolTemplate(string leftEyeTemplateAsBase64, string rightEyeTemplateAsBase64)
        {
            
            return new EnrolTemplate(leftEyeTemplateAsBase64, rightEyeTemplateAsBase64);
        }

        /// <summary>
        /// Null or empty input gives an EnrolFaceFeature with null bytes; invalid base64 throws
        /// FormatException.
        /// </summary>
        internal EnrolFaceFeature CreateEnrolFaceFeature(string faceFeatureAsBase64)
        {
            byte[] faceFeatureAsBytes = null;
            if (faceFeatureAsBase64 != null && faceFeatureAsBase64.Length > 0)
            {
                faceFeatureAsBytes = Convert.FromBase64String(faceFeatureAsBase64);
            }
            return new EnrolFaceFeature(faceFeatureAsBytes);
        }

        /// <summary>
        /// Converts a packed YUV 4:2:2 frame into a 24-bit BMP in toBuffer, swapping axes so that
        /// each input row of 2 * targetH bytes fills one even output column. Pass one decodes every
        /// even output column, and pass two fills odd columns by averaging their neighbours. The
        /// 54-byte header is copied as-is from offset targetW * targetH of the source, so its width
        /// and height fields are not rewritten.
        /// </summary>
        private bool rotateLeftYUVSub2toBMP24_PC(byte[] image, byte[] toBuffer/*bytes[]*/, int targetW, int targetH)
        {
            if (image == null || toBuffer == null)
                return false;
            int image_size2 = targetW * targetH;
            int KSTT_IMAGE_BMP = 54; // kBMPImageHeadOffset
                                   // copy bmp header
            for (int i = 0; i < KSTT_IMAGE_BMP; i++) {
                toBuffer[i] = image[image_size2 + i];
            }

            int rw = targetH;

            int y1, u, v, c1, d, e1, r1, g1, r2, g2, b2;
            // yWidth is one output row in bytes: 3 bytes per pixel and no row padding.
            int yWidth = 3 * targetW;

            r1 = 0;
            while (r1 < targetW) {

                // Input row r1 / 2 starts at r1 * targetH, since rows are 2 * targetH bytes and r1
                // steps by 2.
                c1 = r1 * rw;

                d = 0;
                while (d < targetH) {
                    e1 = d;
                    g1 = r1;
                    int index_yuv_sub2;
                    int dstW, W2;

                    // W2 is pixel (row d, column r1) of the output and dstW the same column one
                    // row below; each 4-byte input group fills both.
                    W2 = e1 * yWidth + g1 * 3;
                    dstW = W2 + yWidth;

                    index_yuv_sub2 = c1 + (d << 1);
                    // Byte order within a group is U, Y0, V, Y1: the two pixels share U and V and
                    // differ only in luma.
                    y1 = image[index_yuv_sub2 + 1] - 16;
                    u = image[index_yuv_sub2] - 128;
                    v = image[index_yuv_sub2 + 2] - 128;

                    // Fixed-point YUV-to-RGB with coefficients scaled by 256, +128 for rounding
                    // and >> 8. Y = 235 with U = V = 128 gives y1 = 219 and (298 * 219 + 128) >> 8
                    // = 255 per channel, white; Y = 16 gives 128 >> 8 = 0, black.
                    r2 = ((298 * y1 + 409 * v + 128) >> 8);
                    g2 = ((298 * y1 - 100 * u - 208 * v + 128) >> 8);
                    b2 = ((298 * y1 + 516 * u + 128) >> 8);

                    // Results are clamped to 0..255 before the byte cast, which would otherwise
                    // wrap.
                    if (r2 < 0)
                        r2 = 0;
                    else if (r2 > 255)
                        r2 = 255;
                    if (g2 < 0)
                        g2 = 0;
                    else if (g2 > 255)
                        g2 = 255;
                    if (b2 < 0)
                        b2 = 0;
                    else if (b2 > 255)
                        b2 = 255;

                    // BMP pixels are stored blue, green, red.
                    toBuffer[KSTT_IMAGE_BMP + W2] = (byte)b2;
                    toBuffer[KSTT_IMAGE_BMP + W2 + 1] = (byte)g2;
                    toBuffer[KSTT_IMAGE_BMP + W2 + 2] = (byte)r2;

                    // The second pixel reuses u and v from the first.
                    y1 = image[index_yuv_sub2 + 3] - 16;

                    r2 = ((298 * y1 + 409 * v + 128) >> 8);
                    g2 = ((298 * y1 - 100 * u - 208 * v + 128) >> 8);
                    b2 = ((298 * y1 + 516 * u + 128) >> 8);

                    if (r2 < 0)
                        r2 = 0;
                    else if (r2 > 255)
                        r2 = 255;
                    if (g2 < 0)
                        g2 = 0;
                    else if (g2 > 255)
                        g2 = 255;
                    if (b2 < 0)
                        b2 = 0;
                    else if (b2 > 255)
                        b2 = 255;

                    toBuffer[KSTT_IMAGE_BMP + dstW] = (byte)b2;
                    toBuffer[KSTT_IMAGE_BMP + dstW + 1] = (byte)g2;
                    toBuffer[KSTT_IMAGE_BMP + dstW + 2] = (byte)r2;

                    d += 2;
                }
                r1 += 2;
            }

            // Pass two walks every output row and rebuilds odd columns from the even ones written
            // above.
            r1 = 0;
            while (r1 < targetH) {
                c1 = r1 * yWidth;

                d = 1;
                while (d < (targetW - 1)) {
                    e1 = d * 3;
                    // Each channel is the truncated mean of the pixel on the left (e1 - 3) and on
                    // the right (e1 + 3); blues of 100 and 51 give 75.
                    toBuffer[KSTT_IMAGE_BMP + c1 + e1] = (byte)((toBuffer[KSTT_IMAGE_BMP + c1 + e1 - 3] + toBuffer[KSTT_IMAGE_BMP + c1 + e1 + 3]) >> 1);
                    toBuffer[KSTT_IMAGE_BMP + c1 + e1 + 1] = (byte)((toBuffer[KSTT_IMAGE_BMP + c1 + e1 - 2] + toBuffer[KSTT_IMAGE_BMP + c1 + e1 + 4]) >> 1);
                    toBuffer[KSTT_IMAGE_BMP + c1 + e1 + 2] = (byte)((toBuffer[KSTT_IMAGE_BMP + c1 + e1 - 1] + toBuffer[KSTT_IMAGE_BMP + c1 + e1 + 5]) >> 1);

                    d += 2;
                }
                // With an even width the last column, targetW - 1, is odd and has no right
                // neighbour, so the loop above stops short of it and it copies the pixel to its
                // left.
                if ((targetW % 2) == 0) {
                    e1 = (targetW - 1) * 3;
                    toBuffer[KSTT_IMAGE_BMP + c1 + e1] = (byte)(toBuffer[KSTT_IMAGE_BMP + c1 + e1 - 3]);
                    toBuffer[KSTT_IMAGE_BMP + c1 + e1 + 1] = (byte)(toBuffer[KSTT_IMAGE_BMP + c1 + e1 - 2]);
                    toBuffer[KSTT_IMAGE_BMP + c1 + e1 + 2] = (byte)(toBuffer[KSTT_IMAGE_BMP + c1 + e1 - 1]);
                }
                r1++;
            }
            return true;
        }
    }
}

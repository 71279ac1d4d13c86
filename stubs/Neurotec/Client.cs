// Stand-in for the biometric SDK's client (namespace Neurotec.Biometrics.Client): the engine
// plus capture devices. A biometric without an image is captured from the client's device for
// its kind; with the Manual option the capture goes on, frame by frame, until Force is called.
// Cancel ends the capture under way. The extraction settings are kept, not used.
using System;
using System.Threading;
using Neurotec.Devices;

namespace Neurotec.Biometrics.Client
{
    public class NBiometricClient : NBiometricEngine
    {
        // How long a capture waits for its device to give a sample.
        private const int CaptureTimeoutMilliseconds = 5000;

        private CancellationTokenSource _capture;
        private volatile bool _forced;

        public bool UseDeviceManager { get; set; }

        public NBiometricType BiometricTypes { get; set; }

        public NCamera FaceCaptureDevice { get; set; }

        public NFingerScanner FingerScanner { get; set; }

        public NIrisScanner IrisScanner { get; set; }

        public byte FacesConfidenceThreshold { get; set; }

        public byte FacesQualityThreshold { get; set; }

        public byte FingersQualityThreshold { get; set; }

        public byte IrisesQualityThreshold { get; set; }

        public NTemplateSize FacesTemplateSize { get; set; }

        public float FacesMaximalYaw { get; set; }

        public float FacesMaximalRoll { get; set; }

        public int FacesMinimalInterOcularDistance { get; set; }

        public bool FacesDetectLiveness { get; set; }

        public bool FacesDetectProperties { get; set; }

        public NLivenessMode FacesLivenessMode { get; set; }

        public byte FacesLivenessConfidenceThreshold { get; set; }

        public byte FacesLivenessThreshold { get; set; }

        public byte FacesPassiveLivenessSensitivityThreshold { get; set; }

        public bool FacesCheckIcaoCompliance { get; set; }

        public bool FacesIcaoRemoveRedEye { get; set; }

        public bool FacesIcaoRemoveBackground { get; set; }

        public NExtractionScenario FacesExtractionScenario { get; set; }

        public NExtractionScenario IrisesExtractionScenario { get; set; }

        public void Cancel()
        {
            _capture?.Cancel();
        }

        public void Force()
        {
            _forced = true;
        }

        internal override NBiometricStatus Capture(NBiometric biometric)
        {
            NCaptureDevice device = biometric is NFace ? FaceCaptureDevice
                : biometric is NFinger ? FingerScanner
                : biometric is NIris ? (NCaptureDevice)IrisScanner : null;
            if (device == null)
            {
                return NBiometricStatus.ObjectNotFound;
            }

            var capture = new CancellationTokenSource();
            _capture = capture;
            _forced = false;
            var camera = device as NCamera;
            bool startedCamera = camera != null && !camera.IsCapturing;
            if (startedCamera)
            {
                camera.StartCapturing();
            }
            try
            {
                while (true)
                {
                    var image = device.TakeSample(CaptureTimeoutMilliseconds, capture.Token);
                    if (image == null)
                    {
                        return NBiometricStatus.Timeout;
                    }
                    biometric.Status = NBiometricStatus.Ok;
                    biometric.Image = image;
                    (device as NBiometricDevice)?.OnCapturePreview(biometric);
                    if ((biometric.CaptureOptions & NBiometricCaptureOptions.Manual) == 0 || _forced)
                    {
                        return NBiometricStatus.Ok;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                return NBiometricStatus.Canceled;
            }
            finally
            {
                if (startedCamera)
                {
                    camera.StopCapturing();
                }
                _capture = null;
            }
        }
    }
}

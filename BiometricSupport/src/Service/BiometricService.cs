/*
 * Turns face, finger and iris images into biometric templates with one shared NBiometricClient.
 * Each public Extract overload first applies device-setting thresholds through InitParams,
 * choosing enrollment or verification quality keys, then fills each item's template by calling
 * ExtractFromImage. That method wraps the image in a subject, runs a template-creation task
 * through ExtractSubject and returns the saved template bytes, or null on failure. For faces,
 * CalcIod must run before ExtractSubject because it sets the _iod field that the task reads as its
 * minimal inter-ocular distance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BiometricSupport.Properties;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Util;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Client;
using Neurotec.Images;
using Unity;

namespace BiometricSupport.Service
{
    public class BiometricService : IBiometricService
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Created once in the constructor and reused by every extraction; disposed only by the
        /// finalizer.
        /// </summary>
        private NBiometricClient _client;
        /// <summary>
        /// Minimal inter-ocular distance in pixels for face tasks; CalcIod overwrites it for every
        /// face image, so the initial value matters only before the first one.
        /// </summary>
        private int _iod = 40;

        public BiometricService(IUnityContainer container)
        {
            _client = new NBiometricClient()
            {
                UseDeviceManager = false,
                BiometricTypes = NBiometricType.Face | NBiometricType.Iris,
            };
        }

        /// <summary>
        /// Each threshold is read from device settings, with the literal shown as fallback;
        /// isExtractForEnroll switches the face, finger and iris quality keys to their enrollment
        /// variants, while the confidence, yaw and liveness keys are shared. Callers pass _client,
        /// so the lines that write _client directly change the same object.
        /// </summary>
        private void InitParams(NBiometricClient client, bool isExtractForEnroll)
        {
            client.FacesConfidenceThreshold = DeviceSettingsUtils.GetValueAndCovertFor<byte>(ServiceSettingKey.FACE_CONFIDENCE, 40);
            client.FacesQualityThreshold = DeviceSettingsUtils.GetValueAndCovertFor<byte>(isExtractForEnroll ? ServiceSettingKey.ENROLLMENT_FACE_QUALITY : ServiceSettingKey.FACE_QUALITY, (byte)40);
            client.FingersQualityThreshold = DeviceSettingsUtils.GetValueAndCovertFor<byte>(isExtractForEnroll ? ServiceSettingKey.ENROLLMENT_FINGER_QUALITY : ServiceSettingKey.FINGER_QUALITY, (byte)40);
            client.IrisesQualityThreshold = DeviceSettingsUtils.GetValueAndCovertFor<byte>(isExtractForEnroll ? ServiceSettingKey.ENROLLMENT_IRIS_QUALITY : ServiceSettingKey.IRIS_QUALITY, (byte)40);
            // Any stored size other than LARGE maps to the medium template size.
            var size = DeviceSettingsUtils.GetValueAndCovertFor<FaceTemplateSize>(ServiceSettingKey.FACE_TEMPLATE_SIZE, FaceTemplateSize.MEDIUM);

            client.FacesTemplateSize = size == FaceTemplateSize.LARGE ? NTemplateSize.Large : NTemplateSize.Medium;
            client.FacesMaximalYaw = DeviceSettingsUtils.GetValueAndCovertFor<float>(ServiceSettingKey.MAX_FACE_YAW, 30f);
            client.FacesMaximalRoll = 15f;
            _client.FacesDetectLiveness = DeviceSettingsUtils.GetValueAndCovertFor(ServiceSettingKey.AntiSpoofingCheck, false);
            _client.SetProperty("Faces.ImageLivenessOutputType", 1);
            _client.SetProperty("Faces.ImageLivenessInputType", 262143);

            _client.FacesLivenessConfidenceThreshold = DeviceSettingsUtils.GetValueAndCovertFor(ServiceSettingKey.LIVENESS_CONFIDENCE_THRESHOLD, (byte)50);

            _client.FacesLivenessThreshold = DeviceSettingsUtils.GetValueAndCovertFor(ServiceSettingKey.FACE_LIVENESS_THRESHOLD, (byte)50);

            client.FacesExtractionScenario = NExtractionScenario.Verification;
        }

        /// <summary>
        /// Disposes the client when the service is finalized.
        /// </summary>
        ~BiometricService()
        {
            if (_client != null)
            {
                _client.Dispose();
            }
        }

        /// <summary>
        /// Picks the IOD from the pixel count: 640x480 gives 307200 and stays 40, 800x600 gives
        /// exactly 480000 and becomes 50, and 1920x1080 gives 2073600 and becomes 80.
        /// </summary>
        private void CalcIod(uint width, uint height)
        {
            uint wh = width * height;
            _iod = 40;
            if (wh >= 480000) _iod = 50;
            if (wh >= 2073600) _iod = 80;
        }

        /// <summary>
        /// Uses enrollment quality thresholds for every item; items whose image is null or fails
        /// extraction get a null template.
        /// </summary>
        public void Extract(List<AuthenticationData> data)
        {
            InitParams(_client, true);
            foreach (var x in data)
            {
                x.Template = ExtractFromImage(x.Image, x.Modality);
            }
        }

        /// <summary>
        /// Returns the template of the first object in the single sample. Returns null when the
        /// image is null, the status is not Ok, an exception is thrown, or the modality matches
        /// none of the three branches, in which case status stays None and the failure is logged.
        /// </summary>
        private byte[] ExtractFromImage(byte[] image, BiometricType modality)
        {
            if (image == null)
            {
                Log.Error("Image is null");
                return null;
            }
            try
            {
                using (var subject = new NSubject())
                {
                    NBiometricStatus status = NBiometricStatus.None;
                    if (modality == BiometricType.FACE)
                    {
                        using (var face = new NFace() { HasMoreSamples = false })
                        {
                            face.Image = NImage.FromMemory(image);
                            subject.Faces.Add(face);
                            // Must run before ExtractSubject so the task sees the IOD for this
                            // image's size.
                            CalcIod(face.Image.Width, face.Image.Height);
                            status = ExtractSubject(subject, BiometricType.FACE);
                            if (status == NBiometricStatus.Ok)
                                return subject.Faces[0].Objects[0].Template.Save().ToArray();
                        }
                    }

                    if (modality == BiometricType.FINGER)
                    {
                        using (var finger = new NFinger() { HasMoreSamples = false })
                        {
                            finger.Image = NImage.FromMemory(image);
                            // Replaces the image's own resolution with 500 on both axes, with
                            // ResolutionIsAspectRatio false so the values are taken as real
                            // resolution.
                            finger.Image.HorzResolution = 500;
                            finger.Image.VertResolution = 500;
                            finger.Image.ResolutionIsAspectRatio = false;
                            subject.Fingers.Add(finger);
                            status = ExtractSubject(subject);
                            if (status == NBiometricStatus.Ok)
                                return subject.Fingers[0].Objects[0].Template.Save().ToArray();
                        }
                    }
                    if (modality == BiometricType.IRIS)
                    {
                        using (var iris = new NIris() { HasMoreSamples = false })
                        {
                            iris.Image = NImage.FromMemory(image);
                            subject.Irises.Add(iris);
                            status = ExtractSubject(subject);
                            if (status == NBiometricStatus.Ok)
                                return subject.Irises[0].Objects[0].Template.Save().ToArray();
                        }
                    }
                    if (status != NBiometricStatus.Ok)
                        Log.Error("Failed to extract");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            return null;
        }

        /// <summary>
        /// Only face calls pass bType, so the IOD property is set on face tasks alone; the status
        /// is read after PerformTask returns.
        /// </summary>
        private NBiometricStatus ExtractSubject(NSubject subject, BiometricType? bType = null)
        {
            var createTask = _client.CreateTask(NBiometricOperations.CreateTemplate, subject);
            if (bType == BiometricType.FACE) createTask.SetProperty("Faces.MinimalInterOcularDistance", _iod);
            _client.PerformTask(createTask);
            return createTask.Status;
        }

        /// <summary>
        /// bForErrol defaults to false, so callers get verification thresholds unless they ask for
        /// enrollment.
        /// </summary>
        public void Extract(List<EventIdData> biometricData, bool bForErrol = false)
        {
            InitParams(_client, bForErrol);
            foreach (var modality in biometricData)
            {
                // Any peripheral that is neither face nor finger is handled as iris.
                var biometricType = modality.PeripheralType.Equals(PeripheralType.FACE) ? BiometricType.FACE
                                  : modality.PeripheralType.Equals(PeripheralType.FINGER) ? BiometricType.FINGER : BiometricType.IRIS;
                modality.TemplateData = ExtractFromImage(modality.RawData, biometricType);
            }
        }
    }
}

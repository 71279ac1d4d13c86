/*
 * Drives the reader's automatic match monitoring and turns each match callback into an
 * AccessMatchDataEventArgs raised through onMatchData. StartMatchMonitor switches monitoring on or
 * off in the library after the lock check. ReceivedMatchData takes the first record of each
 * incoming collection and decodes each base64 eye and face image present into both a byte array
 * and an Image. Alongside each image it attaches quality metrics or face feature data.
 * CreateIrisTemplate and CreateFaceFeature build the same template and feature types from base64
 * strings supplied by the caller.
 */
using System;
using System.Linq;
using System.Text;
using AlraTo.Client.Entities;
using AlraTo.Client.Events;

namespace AlraTo.Client.CLib_Operators
{
    /// <summary>
    /// This class has been made to handle the match operations of the reader.
    /// MatchOperator being an operator is internal to the assembly and can't be 
    /// accessed from outside the DLL.
    /// So, MatchOperator can't be instantiated directly from main application.
    /// </summary>
    class MatchOperator : OperatorBase
    {
        #region Events

        /// <summary>
        /// The event args carry every decoded image and metric from one match record.
        /// </summary>
        public delegate void MatchDataEventHandler(AccessMatchDataEventArgs matchDataEventArgs);
        public event MatchDataEventHandler onMatchData;

        #endregion

        /// <summary>
        /// Constructor for the MatchOperator.
        /// </summary>
        /// <param name="lockingConnection">Via own UMXCLockingConnection 
        /// instance. This is used when making calls to the libUMXClient.</param>
        public MatchOperator(UMXCLockingConnection lockingConnection) { Init(lockingConnection); }


        /// <summary>
        /// Sets matching monitoring up.
        /// If matchMonitor is true, the matching monitoring starts immediately.
        /// </summary>
        /// <param name="matchMonitor">Set if to start matching monitoring or not</param>
        /// <param name="interval">The matching monitoring interval between matchings, 
        /// it's suggested to be around 250.</param>
        public void StartMatchMonitor(bool matchMonitor, int interval)
        {
            CheckLockState();

            // Unlike the other operator calls, this one takes only the handle and interval, with
            // no IP address or lock UID, and success means a return of exactly 1 instead of going
            // through HandleException.
            int result = UMXPrevLib.umxc_autoMatchMonitor(PrevHandle, matchMonitor, interval);

            if (result != 1)
            {
                // Any return other than 1 throws, so callers learn that setup failed through the
                // exception rather than a return value.
                throw new DeviceInvalidOperationException("Matching monitoring setup failed!");
            }
        }


        /// <summary>
        /// This method contains the guts of the Matching feature, which makes an onMatchData event.
        /// It takes in match data. This data is then wrapped into an AccessMatchDataEventArgs object,
        /// which is the object that is sent into the onMatchData event.
        /// </summary>
        public void ReceivedMatchData(MATCH_DATA_COLLECTION matchDatas)
        {
            // With no subscriber, nothing is decoded and the collection is ignored.
            if (onMatchData == null)
            {
                return;
            }

            // An empty collection raises no event; the [0] read below relies on this check.
            if (matchDatas.count == 0)
            {
                return;
            }

            // For now, we only support one match result per callback from the SDK.
            MATCH_DATA data = matchDatas.match_datas[0];

            AccessMatchDataEventArgs e = new AccessMatchDataEventArgs();
            // Completed is always set to true for events raised here.
            e.Completed = true;
            e.EncounterId = data.encounterId;
            // Parsed with the current culture and without RoundtripKind, unlike the log
            // timestamps, so a timestamp that cannot be read throws FormatException.
            e.Timestamp = DateTime.Parse(data.timestamp);
            e.SerialNumber = data.serialNumber;
            e.UUID = data.uuid;
            e.LogId = data.logId;

            // Each image field goes through the same steps: CALTANORConverter.GetString, then an
            // empty check. A missing image leaves its byte array, Image and related metrics null.
            string leftEye = CALTANORConverter.GetString(data.leftEye);

            if (!string.IsNullOrEmpty(leftEye))
            {
                // Both the raw bytes and the Image are kept; the stream stays undisposed because
                // Image.FromStream needs it open for the image's lifetime.
                e.LeftEye8bitBmpByteArray = Convert.FromBase64String(leftEye);
                System.IO.MemoryStream mStream = new System.IO.MemoryStream(e.LeftEye8bitBmpByteArray);
                {
                    e.LeftEye = System.Drawing.Image.FromStream(mStream);
                }

                e.LeftEyeImageQualityMetrics = new ImageQualityMetrics(
                    data.leftEyeUsableIrisArea,
                    data.leftEyeQualityScore,
                    data.leftEyeQualityOk
                    );
            }

            string rightEye = CALTANORConverter.GetString(data.rightEye);

            if (!string.IsNullOrEmpty(rightEye))
            {
                e.RightEye8bitBmpByteArray = Convert.FromBase64String(rightEye);
                System.IO.MemoryStream mStream = new System.IO.MemoryStream(e.RightEye8bitBmpByteArray);
                {
                    e.RightEye = System.Drawing.Image.FromStream(mStream);
                }

                e.RightEyeImageQualityMetrics = new ImageQualityMetrics(
                    data.rightEyeUsableIrisArea,
                    data.rightEyeQualityScore,
                    data.rightEyeQualityOk
                    );
            }

            // The iris template is always created from both enrol templates, even when neither eye
            // image was present.
            e.IrisTemplate = new IrisTemplate(
                data.leftEyeEnrollIrisTemplate,
                data.rightEyeEnrollIrisTemplate
                );


            string faceOffIris = CALTANORConverter.GetString(data.irisOffFace);

            if (!string.IsNullOrEmpty(faceOffIris))
            {
                // The iris-off face image carries no feature info or feature, unlike the four
                // far/near faces below.
                e.IrisOffFace24bitBmpByteArray = Convert.FromBase64String(faceOffIris);
                System.IO.MemoryStream mStream = new System.IO.MemoryStream(e.IrisOffFace24bitBmpByteArray);
                {
                    e.IrisOffFace = System.Drawing.Image.FromStream(mStream);
                }
            }

            string farOffImage = CALTANORConverter.GetString(data.farOffFace);

            if (!string.IsNullOrEmpty(farOffImage))
            {
                e.FarOffFace24bitBmpByteArray = Convert.FromBase64String(farOffImage);
                System.IO.MemoryStream mStream = new System.IO.MemoryStream(e.FarOffFace24bitBmpByteArray);
                {
                    e.FarOffFace = System.Drawing.Image.FromStream(mStream);
                }

                // Each far/near face gets feature info and a FaceFeature only when its image
                // string is non-empty; otherwise those stay null too.
                e.FarOffFaceFeatureInfo = new FaceFeatureInfo(
                    data.farOffFaceEyeWidth,
                    data.farOffFaceFeatureSize,
                    data.farOffFaceFrontalScore,
                    data.farOffFaceLeftEyeX,
                    data.farOffFaceRightEyeX,
                    data.farOffFaceRoll,
                    data.farOffFaceScore,
                    data.farOffFaceLEDState,
                    data.farOffFaceAlgoVersion
                    );


                e.FarOffFaceFeature = new FaceFeature(data.farOffFaceFeature);
            }

            string farOnImage = CALTANORConverter.GetString(data.farOnFace);

            if (!string.IsNullOrEmpty(farOnImage))
            {
                e.FarOnFace8bitBmpByteArray = Convert.FromBase64String(farOnImage);

                System.IO.MemoryStream mStream = new System.IO.MemoryStream(e.FarOnFace8bitBmpByteArray);
                {
                    e.FarOnFace = System.Drawing.Image.FromStream(mStream);
                }

                e.FarOnFaceFeatureInfo = new FaceFeatureInfo(
                    data.farOnFaceEyeWidth,
                    data.farOnFaceFeatureSize,
                    data.farOnFaceFrontalScore,
                    data.farOnFaceLeftEyeX,
                    data.farOnFaceRightEyeX,
                    data.farOnFaceRoll,
                    data.farOnFaceScore,
                    data.farOnFaceLEDState,
                    data.farOnFaceAlgoVersion
                    );

                e.FarOnFaceFeature = new FaceFeature(data.farOnFaceFeature);
            }

            string nearOffImage = CALTANORConverter.GetString(data.nearOffFace);

            if (!string.IsNullOrEmpty(nearOffImage))
            {
                e.NearOffFace24bitBmpByteArray = Convert.FromBase64String(nearOffImage);

                System.IO.MemoryStream mStream = new System.IO.MemoryStream(e.NearOffFace24bitBmpByteArray);
                {
                    e.NearOffFace = System.Drawing.Image.FromStream(mStream);
                }

                e.NearOffFaceFeatureInfo = new FaceFeatureInfo(
                    data.nearOffFaceEyeWidth,
                    data.nearOffFaceFeatureSize,
                    data.nearOffFaceFrontalScore,
                    data.nearOffFaceLeftEyeX,
                    data.nearOffFaceRightEyeX,
                    data.nearOffFaceRoll,
                    data.nearOffFaceScore,
                    data.nearOffFaceLEDState,
                    data.nearOffFaceAlgoVersion
                    );

                e.NearOffFaceFeature = new FaceFeature(data.nearOffFaceFeature);
            }

            string nearOnImage = CALTANORConverter.GetString(data.nearOnFace);

            if (!string.IsNullOrEmpty(nearOnImage))
            {
                e.NearOnFace8bitBmpByteArray = Convert.FromBase64String(nearOnImage);

                System.IO.MemoryStream mStream = new System.IO.MemoryStream(e.NearOnFace8bitBmpByteArray);
                {
                    e.NearOnFace = System.Drawing.Image.FromStream(mStream);
                }

                e.NearOnFaceFeatureInfo = new FaceFeatureInfo(
                    data.nearOnFaceEyeWidth,
                    data.nearOnFaceFeatureSize,
                    data.nearOnFaceFrontalScore,
                    data.nearOnFaceLeftEyeX,
                    data.nearOnFaceRightEyeX,
                    data.nearOnFaceRoll,
                    data.nearOnFaceScore,
                    data.nearOnFaceLEDState,
                    data.nearOnFaceAlgoVersion
                    );

                e.NearOnFaceFeature = new FaceFeature(data.nearOnFaceFeature);
            }

            // One event per callback, raised after all present parts are decoded.
            onMatchData(e);
        }

        /// <summary>
        /// A null or empty string gives null for that eye, and any other string must be valid
        /// base64 or FormatException is thrown. For example ("", a four-character base64 string)
        /// gives a null left eye and a three-byte right eye.
        /// </summary>
        internal IrisTemplate CreateIrisTemplate(string leftEyeTemplateAsBase64, string rightEyeTemplateAsBase64)
        {
            byte[] leftEye = null;

            if (leftEyeTemplateAsBase64 != null && leftEyeTemplateAsBase64.Length > 0)
            {
                leftEye = Convert.FromBase64String(leftEyeTemplateAsBase64);
            }

            byte[] rightEye = null;

            if (rightEyeTemplateAsBase64 != null && rightEyeTemplateAsBase64.Length > 0)
            {
                rightEye = Convert.FromBase64String(rightEyeTemplateAsBase64);
            }

            return new IrisTemplate(leftEye, rightEye);
        }

        /// <summary>
        /// Same rule as CreateIrisTemplate: null or empty input gives a FaceFeature over null, and
        /// any other input is base64-decoded.
        /// </summary>
        internal FaceFeature CreateFaceFeature(string faceFeatureAsBase64)
        {
            byte[] faceFeature = null;

            if (faceFeatureAsBase64 != null && faceFeatureAsBase64.Length > 0)
            {
                faceFeature = Convert.FromBase64String(faceFeatureAsBase64);
            }

            return new FaceFeature(faceFeature);
        }
    }
}

/*
 * Wraps device calls for biometric records, device files and face-template extraction over one
 * shared locking connection. Most public methods first call CheckConnection, then call the
 * connection's Client with its LockUID, and pass any exception to HandleException. They then
 * return null or nothing, so most failures never reach the caller. ExtractFaceTemplate stores its
 * image flags in fields. It then hands the first returned record to ProcessBiometricData, which
 * runs each image through generateBmpFromBase64, doCheckYUVSub2AndGenerateBmp,
 * rotateLeftYUVSub2toBMP24_PC, doVerticalFlip and generateImageFromByteArr in that order.
 * SaveFileToDevice and LoadFileFromDevice both resolve their device path through createFilename.
 */
using AlraTo.Client.Entities;
using AlraTo.Client.Packets;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
namespace AlraTo.Client.Operators
{
    /// <summary>
    /// The four bool fields below carry the settings of the latest ExtractFaceTemplate call into
    /// the private image helpers. Calls on one instance therefore share those settings and should
    /// not overlap.
    /// </summary>
    internal class BiometricOperations : OperationsBase
    {

        enum BiometricVersion { Ver1, Ver2, Ver3 }

        /// <summary>
        /// When true, ProcessBiometricData asks generateBmpFromBase64 to check each image for a YUV
        /// frame or BMP signature. When false, the decoded bytes go straight to the flip step
        /// without any format check.
        /// </summary>
        private bool _faceYUVSub2Mode;
        /// <summary>
        /// Decides whether ProcessBiometricData builds Image objects. ExtractFaceTemplate
        /// overwrites it on each call that gets past CheckConnection, and its parameter defaults to
        /// false.
        /// </summary>
        private bool _imageData = true;
        /// <summary>
        /// Decides whether ProcessBiometricData keeps the 24-bit BMP byte arrays in the result's
        /// *24bitBmpByteArray properties.
        /// </summary>
        private bool _rawData = false;

        /// <summary>
        /// Read by generateBmpFromBase64 after any YUV conversion, so the flip works on the final
        /// BMP layout.
        /// </summary>
        private bool _verticalFlip = true;



        /// <summary>
        /// Stores the connection in _umxLockingConnection. Every method here takes the client, the
        /// lock id, the device model and error handling from that field.
        /// </summary>
        public BiometricOperations(DeviceLockingConnection emaLockingConnection){
            _umxLockingConnection = emaLockingConnection;
        }

        /// <summary>
        /// Has no try block, so errors from GetVersion, from int.Parse or from a version with fewer
        /// than three parts reach the caller directly, unlike the other public methods.
        /// </summary>
        public int GetBiometricDataVersion()
        {
            // Each threshold is a leading 1 followed by three zero-padded three-digit parts, so
            // numeric order matches version order. For example, 1002000071 is parts 2, 0 and 71.
            var biometricDataVersionAdded1_0_1_033 = 1001002033;
            var biometricDataVersionAdded1_2_0_71 = 1002000071;
            var biometricDataVersionAdded1_2_2_36 = 1002002036;
            var deviceVersion = _umxLockingConnection.GetVersion();
            var versionSplit = deviceVersion.Split('.');
            // Throws if the version string has fewer than three numeric parts.
            var convertedDeviceVersionString = string.Format("1{0:000}{1:000}{2:000}", int.Parse(versionSplit[0]),int.Parse(versionSplit[1]),int.Parse(versionSplit[2]));
            // "2.0.71" packs to 1002000071, which meets the middle threshold and returns 2.
            // "2.0.70" gives 1002000070 and returns 1. A first part of 1200 yields the 11-digit
            // 11200000000, so Convert.ToInt32 throws OverflowException.
            var convertedDeviceVersion = Convert.ToInt32(convertedDeviceVersionString);
            // Compares from highest to lowest. A device older than every threshold returns 0.
            if (biometricDataVersionAdded1_2_2_36 <= convertedDeviceVersion)
            {
                return 3;
            }
            else if (biometricDataVersionAdded1_2_0_71 <= convertedDeviceVersion)
            {
                return 2;
            }
            else if (biometricDataVersionAdded1_0_1_033 <= convertedDeviceVersion)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }


        /// <summary>
        /// Returns null when CheckConnection or the client call throws. The exception has already
        /// gone to HandleException, so null is the caller's only sign of failure.
        /// </summary>
        public CommonCollectionResponseData<BiometricData> GetBiometricDataVer2()
        {
            CommonCollectionResponseData<BiometricData> biometricDataResponse = null;
            try
            {
                CheckConnection();
                biometricDataResponse = _umxLockingConnection.Client.GetBiometricDataVer2(_umxLockingConnection.LockUID);
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
            return biometricDataResponse;
        }
        /// <summary>
        /// Same flow as GetBiometricDataVer2, but asks the client for the Ver1 record list.
        /// </summary>
        public CommonCollectionResponseData<BiometricData> GetBiometricDataVer1()
        {
            CommonCollectionResponseData<BiometricData> biometricDataResponse = null;
            try
            {
                CheckConnection();
                biometricDataResponse = _umxLockingConnection.Client.GetBiometricDataVer1(_umxLockingConnection.LockUID);
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
            return biometricDataResponse;
        }
        /// <summary>
        /// The unversioned query. ClearBiometricData uses it, together with the Ver1 query, to find
        /// records to delete.
        /// </summary>
        public CommonCollectionResponseData<BiometricData> GetBiometricData()
        {
            CommonCollectionResponseData<BiometricData> biometricDataResponse = null;

            try
            {
                CheckConnection();
                biometricDataResponse = _umxLockingConnection.Client.GetBiometricData(_umxLockingConnection.LockUID);
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }

            return biometricDataResponse;
        }

        /// <summary>
        /// encounterId is passed on unchanged. Failures are reported to HandleException and
        /// swallowed, so the method gives the caller no result either way.
        /// </summary>
        public void DeleteBiometricData(string encounterId)
        {
            try
            {
                CheckConnection();
                _umxLockingConnection.Client.DeleteBiometricData(_umxLockingConnection.LockUID, encounterId);
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
        }
        /// <summary>
        /// Deletes every record listed by GetBiometricData, then every record listed by
        /// GetBiometricDataVer1. Each delete reports its own errors through DeleteBiometricData, so
        /// one failed delete does not stop the loop.
        /// </summary>
        public void ClearBiometricData()
        {
            CommonCollectionResponseData<BiometricData> biometricDataResponse = null;

            try
            {
                CheckConnection();
                // If this fetch or CheckConnection throws, the catch ends the whole method, so the
                // Ver1 list is never fetched or cleared.
                biometricDataResponse = _umxLockingConnection.Client.GetBiometricData(_umxLockingConnection.LockUID);

                // A null response, null Items or an empty array skips the loop without error.
                if (biometricDataResponse != null && biometricDataResponse.Items != null && biometricDataResponse.Items.Length > 0)
                {
                    foreach (var item in biometricDataResponse.Items)
                    {
                        DeleteBiometricData(item.EncounterId);
                    }
                }

                // Fetched only after the first loop has finished, so the Ver1 list reflects any
                // deletes already made.
                biometricDataResponse = _umxLockingConnection.Client.GetBiometricDataVer1(_umxLockingConnection.LockUID);

                if (biometricDataResponse != null && biometricDataResponse.Items != null && biometricDataResponse.Items.Length > 0)
                {
                    foreach (var item in biometricDataResponse.Items)
                    {
                        DeleteBiometricData(item.EncounterId);
                    }
                }
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
        }


        /// <summary>
        /// Indexes 0, 1, 4 and 6 map to fixed device paths. Indexes 2, 3 and 5 return without
        /// uploading. Any other index sends the image with no file name. Unlike the other methods,
        /// errors are rethrown after being handled.
        /// </summary>
        public void SaveBMP8ImageToDevice(int index, byte[] image, int w, int h)
        {
            try
            {
                CheckConnection();
                // For an index outside 0 to 6, FileName is never assigned and the upload proceeds
                // with whatever ImageToSaveData sets by default.
                ImageToSaveData imageData = new ImageToSaveData();

                switch (index)
                {
                    case 0:
                        imageData.FileName = "/usr/local/share/ALRATO/Images/lefteye.bmp";
                        break;
                    case 1:
                        imageData.FileName = "/usr/local/share/ALRATO/Images/righteye.bmp";
                        break;
                    case 2:
                        return;
                    case 3:
                        return;
                    case 4:
                        imageData.FileName = "/usr/local/share/ALRATO/Images/faron.bmp";
                        break;
                    case 5:
                        return;
                    case 6:
                        imageData.FileName = "/usr/local/share/ALRATO/Images/nearon.bmp";
                        break;
                }
                // A null image makes Convert.ToBase64String throw, which ends in the catch below.
                // Width and height are sent as given and are not checked against the byte count.
                imageData.Image = Convert.ToBase64String(image);
                imageData.Width = w;
                imageData.Height = h;

                _umxLockingConnection.Client.SaveBMP8ImageToDevice(_umxLockingConnection.LockUID, imageData);
            }
            catch (Exception e)
            {
                // HandleException receives a new DeviceInvalidOperationException that carries only
                // e.Message. The bare throw then rethrows the original e with its stack trace, not
                // that wrapper.
                _umxLockingConnection.HandleException(new DeviceInvalidOperationException(e.Message));
                throw;
            }
        }




        /// <summary>
        /// Only indexes 3 and 5 upload. Listed indexes return early, and unlisted indexes send the
        /// image with no file name.
        /// </summary>
        public void SaveBMP24ImageToDevice(int index, byte[] image, int w, int h)
        {
            // Built before the try, but it is filled only after CheckConnection succeeds and the
            // index has passed the switch.
            ImageToSaveData imageData = new ImageToSaveData();

            try
            {
                // Unlike SaveBMP8ImageToDevice, errors here are only handled and never rethrown,
                // so the caller cannot tell that an upload failed.
                CheckConnection();

                switch (index)
                {
                    case 0:
                        return;
                    case 1:
                        return;
                    case 2:
                        return;
                    case 3:
                        // Index 3 here and index 4 in SaveBMP8ImageToDevice share the "far" name
                        // stem but use different file names, so the two methods write different
                        // files.
                        imageData.FileName = "/usr/local/share/ALRATO/Images/faroff.bmp";
                        break;
                    case 4:
                        return;
                    case 5:
                        imageData.FileName = "/usr/local/share/ALRATO/Images/nearoff.bmp";
                        break;
                    case 6:
                        return;
                }
                imageData.Image = Convert.ToBase64String(image);
                imageData.Width = w;
                imageData.Height = h;

                _umxLockingConnection.Client.SaveBMP24ImageToDevice(_umxLockingConnection.LockUID, imageData);
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
        }


        /// <summary>
        /// Returns "" when the index is unknown or when a per-capture image (0 to 6) has an empty
        /// uuid. Callers treat "" as "skip". For index 8 on an unlisted model the result is also
        /// "".
        /// </summary>
        public string createFilename(int index, string uuid)
        {
            // The empty string is the sentinel that SaveFileToDevice and LoadFileFromDevice test
            // before touching the device. Indexes below 0 or above 17 fall through the switch and
            // keep it.
            string filename = "";

            switch (index)
            {
                case 0:
                    // A null uuid passes this test because "" != null is true. String
                    // concatenation treats null as empty, so the result is a path such as
                    // ".../Images/_lefteye.bmp".
                    if ("" != uuid)
                    {
                        filename = "/usr/local/share/ALRATO/Images/" + uuid + "_lefteye.bmp";
                    }
                    break;
                case 1:
                    if ("" != uuid)
                    {
                        filename = "/usr/local/share/ALRATO/Images/" + uuid + "_righteye.bmp";
                    }
                    break;
                case 2:
                    if ("" != uuid)
                    {
                        filename = "/usr/local/share/ALRATO/Images/" + uuid + "_irisoff.bmp";
                    }
                    break;
                case 3:
                    if ("" != uuid)
                    {
                        filename = "/usr/local/share/ALRATO/Images/" + uuid + "_faroff.bmp";
                    }
                    break;
                case 4:
                    if ("" != uuid)
                    {
                        filename = "/usr/local/share/ALRATO/Images/" + uuid + "_faron.bmp";
                    }
                    break;
                case 5:
                    if ("" != uuid)
                    {
                        filename = "/usr/local/share/ALRATO/Images/" + uuid + "_nearoff.bmp";
                    }
                    break;
                case 6:
                    if ("" != uuid)
                    {
                        filename = "/usr/local/share/ALRATO/Images/" + uuid + "_nearon.bmp";
                    }
                    break;
                case 7:
                    // Indexes 7 and 9 to 13 return fixed paths and ignore uuid entirely.
                    filename = "/usr/local/share/ALRATO/gui/logo/pc_enroll_logo.png";
                    break;
                case 8:
                    // EF45 models get one fixed screen-saver size and never query the firmware
                    // version.
                    if (_umxLockingConnection.DeviceModel == Enums.DeviceModel.EF45N || _umxLockingConnection.DeviceModel == Enums.DeviceModel.EF45NX || _umxLockingConnection.DeviceModel == Enums.DeviceModel.EF45NC)
                    {
                        filename = "/usr/local/share/ALRATO/gui/logo/screenSaver_854x420.png";
                    }
                    else if (_umxLockingConnection.DeviceModel == Enums.DeviceModel.NovaFace || _umxLockingConnection.DeviceModel == Enums.DeviceModel.NovaFace2 || _umxLockingConnection.DeviceModel == Enums.DeviceModel.NovaFace2K || _umxLockingConnection.DeviceModel == Enums.DeviceModel.Nova_TS2 || _umxLockingConnection.DeviceModel == Enums.DeviceModel.Nova_TS2K || _umxLockingConnection.DeviceModel == Enums.DeviceModel.NovaCard)
                    {
                        // GetVersion and the parsing run only for the listed Nova models. A
                        // malformed version throws out of this method into the catch of
                        // SaveFileToDevice or LoadFileFromDevice.
                        string[] versionSplit = _umxLockingConnection.GetVersion().Split('.');
                        // There is no leading 1 here, so 1.1.74 packs to 1001074. Firmware below
                        // that gets the 480x780 screen saver, and newer firmware gets 480x854.
                        String convertedDeviceVersionString = String.Format("{0:000}{1:000}{2:000}", Convert.ToInt32(versionSplit[0]), Convert.ToInt32(versionSplit[1]), Convert.ToInt32(versionSplit[2]));
                        // "1.1.73" packs to 1001073, which is below the limit and selects 480x780.
                        // "1.2.0" packs to 1002000 and selects 480x854.
                        if (Convert.ToInt32(convertedDeviceVersionString) < 1001074)
                        {
                            filename = "/usr/local/share/ALRATO/gui/logo/screenSaver_480x780.png";
                        }
                        else
                        {
                            filename = "/usr/local/share/ALRATO/gui/logo/screenSaver_480x854.png";
                        }
                    }
                    // Any other model leaves the sentinel "", so index 8 is skipped on those
                    // models.
                    break;
                case 9:
                    filename = "/usr/local/share/ALRATO/job_code_list.txt";
                    break;
                case 10:
                    filename = "/usr/local/share/ALRATO/time_schedule.txt";
                    break;
                case 11:
                    filename = "/usr/local/share/ALRATO/holiday.txt";
                    break;
                case 12:
                    filename = "/usr/local/share/ALRATO/shift_schedule.txt";
                    break;
                case 13:
                    filename = "/usr/local/share/ALRATO/ta_schedule.txt";
                    break;
                case 14:
                    // Indexes 14 and 15 insert uuid without checking it, so an empty uuid yields a
                    // file named only by its extension.
                    filename = $"/usr/local/share/ALRATO/gui/logo/custom/{uuid}.png";
                    break;
                case 15:
                    filename = $"/usr/local/share/ALRATO/sound/custom/{uuid}.wav";
                    break;
                case 16:
                    // Indexes 16 and 17 are fixed paths in update_temp. The interpolated strings
                    // contain no placeholders.
                    filename = $"/usr/local/share/ALRATO/update_temp/rfid.hex";
                    break;
                case 17:
                    filename = $"/usr/local/share/ALRATO/update_temp/efio.hex";
                    break;
            }

            return filename;
        }

        /// <summary>
        /// An index that resolves to "" makes the method return without any device call or error.
        /// </summary>
        public void SaveFileToDevice(int index, byte[] file, string uuid)
        {
            try
            {
                CheckConnection();
                string filename = createFilename(index, uuid);

                if (filename != "")
                {
                    FileData f = new FileData();
                    // The size sent is the raw byte count, not the Base64 length. For example, 3
                    // bytes become a 4-character string with size 3. A null file makes this line
                    // throw, and the catch handles it.
                    f.file = Convert.ToBase64String(file);
                    f.size = file.Length;

                    _umxLockingConnection.Client.SaveFileToDevice(_umxLockingConnection.LockUID, filename, f);
                }
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
        }

        /// <summary>
        /// Returns the decoded bytes, or null on an empty path, a missing or empty reply, a size
        /// mismatch or any exception.
        /// </summary>
        public byte[] LoadFileFromDevice(int index, string uuid)
        {
            try
            {
                CheckConnection();
                string filename = createFilename(index, uuid);

                if (filename != "")
                {
                    // The size check catches a truncated transfer. A 4-character unpadded Base64
                    // string decodes to 3 bytes, so a reported size of 3 passes and a size of 4
                    // yields null.
                    var f = _umxLockingConnection.Client.LoadFileFromDevice(_umxLockingConnection.LockUID, filename);
                    // A file is returned only if it is non-empty and the decoded length matches
                    // the size the device reported. Otherwise the method returns null.
                    if (f != null && f.file != "" && f.size > 0)
                    {
                        // Invalid Base64 throws FormatException, which is handled below and ends
                        // in null.
                        byte[] ret = Convert.FromBase64String(f.file);

                        if (f.size == ret.Length)
                        {
                            return ret;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }

            return null;
        }

        /// <summary>
        /// The flags are stored in fields that ProcessBiometricData reads, so they apply to this
        /// call and stay set afterwards. Every error is passed to HandleException and the method
        /// returns null.
        /// </summary>
        public CaptureCompleted ExtractFaceTemplate(FaceImage face, bool rawData = false, bool imageData = false, bool erticalFlip = false, bool faceYUVSub2Mode = false)
        {
            try
            {
                CheckConnection();

                // These are set before the device call so that ProcessBiometricData sees this
                // call's values. If CheckConnection throws first, the previous call's values stay
                // in place.
                _rawData = rawData;
                _imageData = imageData;
                _verticalFlip = erticalFlip;
                _faceYUVSub2Mode = faceYUVSub2Mode;

                // Only the four image fields are copied. A null face throws here and ends in
                // HandleException with a null return.
                FaceImageData image = new FaceImageData();
                image.FileName = face.FileName;
                image.Image = face.Image;
                image.Width = face.Width;
                image.Height = face.Height;

                // A null result throws when the switch reads ErrorNo. That exception is handled
                // like the explicit throws below.
                PhotoEnrollResponseData<BiometricData> result = _umxLockingConnection.Client.ExtractFaceTemplate(_umxLockingConnection.LockUID, image);

                //Check Error CASE
                switch (result.ErrorNo)
                {
                    case -4003:
                        {
                            throw new DeviceInvalidOperationException(string.Format("ErrorCode:{0}, ErrorName:ERROR_FAIL_TO_GET_FACE_TEMPLATE, Message:{1}", result.ErrorNo, result.ErrorMessage));
                        }
                    case -101:
                        {
                            throw new DeviceInvalidOperationException(string.Format("ErrorCode:{0}, ErrorName:ERROR_ADD_IMAGE_BY_CAMERA, Message:{1}", result.ErrorNo, result.ErrorMessage));
                        }
                    case -102:
                        {
                            throw new DeviceInvalidOperationException(string.Format("ErrorCode:{0}, ErrorName:ERROR_ADD_IMAGE_BY_PC, Message:{1}", result.ErrorNo, result.ErrorMessage));
                        }
                    case -103:
                        {
                            throw new DeviceInvalidOperationException(string.Format("ErrorCode:{0}, ErrorName:ERROR_CHECK_DUPLICATION_ID, Message:{1}", result.ErrorNo, result.ErrorMessage));
                        }
                    case -104:
                        {
                            throw new DeviceInvalidOperationException(string.Format("ErrorCode:{0}, ErrorName:ERROR_QUERY_FEATURE, Message:{1}", result.ErrorNo, result.ErrorMessage));
                        }
                    // -105 still returns the first record if one exists. It throws only when the
                    // record list is empty.
                    case -105:
                        {
                            // A null Items array throws here and takes the same handled path as
                            // the error codes.
                            if (result.Items.Length > 0)
                            {
                                return ProcessBiometricData(result.Items[0]);
                            }
                            else
                            {
                                throw new DeviceInvalidOperationException(string.Format("ErrorCode:{0}, ErrorName: biometricDataResponse.ErrorMessage, Message:{1}", result.ErrorNo, result.ErrorMessage));
                            }
                        }
                    case -106:
                        {
                            throw new DeviceInvalidOperationException(string.Format("ErrorCode:{0}, ErrorName:ERROR_ENROLL_FAKE_FACE, Message:{1}", result.ErrorNo, result.ErrorMessage));
                        }
                    case -107:
                        {
                            throw new DeviceInvalidOperationException(string.Format("ErrorCode:{0}, ErrorName:ERROR_ENROLL_MULTI_FACE, Message:{1}", result.ErrorNo, result.ErrorMessage));
                        }
                    case -108:
                        {
                            throw new DeviceInvalidOperationException(string.Format("ErrorCode:{0}, ErrorName:ERROR_ENROLL_NOT_NORMAL_FACE, Message:{1}", result.ErrorNo, result.ErrorMessage));
                        }
                    case -109:
                        {
                            throw new DeviceInvalidOperationException(string.Format("ErrorCode:{0}, ErrorName:ERROR_ENROLL_UNKOWN, Message:{1}", result.ErrorNo, result.ErrorMessage));
                        }
                    case -110:
                        {
                            throw new DeviceInvalidOperationException(string.Format("ErrorCode:{0}, ErrorName:ERROR_ENROLL_TIMEOUT, Message:{1}", result.ErrorNo, result.ErrorMessage));
                        }
                    case -111:
                        {
                            throw new DeviceInvalidOperationException(string.Format("ErrorCode:{0}, ErrorName:ERROR_ERNOLL_POTHO_DATA_NULL, Message:{1}", result.ErrorNo, result.ErrorMessage));
                        }
                    case -112:
                        {
                            throw new DeviceInvalidOperationException(string.Format("ErrorCode:{0}, ErrorName:ERROR_ENROLL_INVALID_PHOTOSIZE, Message:{1}", result.ErrorNo, result.ErrorMessage));
                        }
                    case -113:
                        {
                            throw new DeviceInvalidOperationException(string.Format("ErrorCode:{0}, ErrorName:ERROR_ENROLL_PARSER_DATA, Message:{1}", result.ErrorNo, result.ErrorMessage));
                        }
                    case -114:
                        {
                            throw new DeviceInvalidOperationException(string.Format("ErrorCode:{0}, ErrorName:ERROR_ENROLL_IMAGE, Message:{1}", result.ErrorNo, result.ErrorMessage));
                        }
                    case -4017:
                        {
                            throw new DeviceInvalidOperationException(string.Format("ErrorCode:{0}, ErrorName:ERROR_TOO_DARK, Message:{1}", result.ErrorNo, result.ErrorMessage));
                        }
                    case -4018:
                        {
                            throw new DeviceInvalidOperationException(string.Format("ErrorCode:{0}, ErrorName:ERROR_TOO_BRIGHT, Message:{1}", result.ErrorNo, result.ErrorMessage));
                        }
                    // Any unlisted code, including success, returns the first record. It returns
                    // null when there are no records.
                    default:
                        // If ErrorNo is 0 and two records come back, only Items[0] is converted
                        // and the second is ignored.
                        if (result.Items.Length > 0)
                        {
                            return ProcessBiometricData(result.Items[0]);
                        }

                        break;
                }
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }

            return null;
        }

        private CaptureCompleted ProcessBiometricData(BiometricData biometricData)
        {
            // Completed is set to true whatever the record's ErrorMessage says. The message is
            // copied separately further down.
            CaptureCompleted completed = new CaptureCompleted();

            completed.Completed = true;
            completed.EncounterId = biometricData.EncounterId;
            // Throws if Timestamp is not parseable. That exception reaches ExtractFaceTemplate's
            // handler.
            completed.Timestamp = DateTime.Parse(biometricData.Timestamp);
            completed.SerialNumber = biometricData.SerialNumber;

            // The image is decoded, converted and flipped even when both _rawData and _imageData
            // are false. In that case the work is done but nothing is stored.
            if (biometricData.IrisOffFace != null && biometricData.IrisOffFace.Length > 0)
            {

                //base64 to byte[]
                byte[] irisfaceByte = generateBmpFromBase64(biometricData.IrisOffFace, _faceYUVSub2Mode);

                // Null means the YUV check or the flip rejected the data, so both image outputs
                // stay unset for this face.
                if (irisfaceByte != null)
                {
                    if (_rawData)
                    {
                        completed.IrisOffFace24bitBmpByteArray = irisfaceByte;
                    }

                    // The two flags are independent. When both are true, the stored array and the
                    // Image come from the same bytes.
                    if (_imageData)
                    {
                        //byte[] to Image
                        completed.IrisOffFace = generateImageFromByteArr(irisfaceByte);
                    }
                }
            }

            // Feature info and the enrol feature are built only when the feature string is
            // non-empty. Otherwise both stay unset while the image may still be present.
            if (!string.IsNullOrEmpty(biometricData.IrisOffFaceFeature))
            {

                completed.IrisOffFaceFeatureInfo = new FaceFeatureInfo(
                        biometricData.IrisOffFaceEyeWidth,
                        biometricData.IrisOffFaceFeatureSize,
                        biometricData.IrisOffFaceFrontalFaceScore,
                        biometricData.IrisOffFaceLeftEyeX,
                        biometricData.IrisOffFaceRightEyeX,
                        biometricData.IrisOffFaceRoll,
                        biometricData.IrisOffFaceScore,
                        biometricData.IrisOffFaceLEDState,
                        biometricData.IrisOffFaceAlgoVersion);

                completed.EnrolIrisOffFaceFeature = createEnrolFaceFeature(biometricData.IrisOffFaceFeature);


            }

            // Copied whether or not an image or feature was present.
            completed.IrisOffFaceDuplicateUUID = biometricData.IrisOffFaceDuplicateUUID;

            // The far-off face goes through exactly the same image and feature steps as the
            // iris-off face.
            if (biometricData.FarOffFace != null && biometricData.FarOffFace.Length > 0)
            {
                //base64 to byte[]
                byte[] farOffFaceByte = generateBmpFromBase64(biometricData.FarOffFace, _faceYUVSub2Mode);

                if (farOffFaceByte != null)
                {
                    if (_rawData)
                    {
                        completed.FarOffFace24bitBmpByteArray = farOffFaceByte;
                    }

                    if (_imageData)
                    {
                        //byte[] to Image
                        completed.FarOffFace = generateImageFromByteArr(farOffFaceByte);
                    }
                }
            }

            if (!string.IsNullOrEmpty(biometricData.FarOffFaceFeature))
            {

                completed.FarOffFaceFeatureInfo = new FaceFeatureInfo(
                        biometricData.FarOffFaceEyeWidth,
                        biometricData.FarOffFaceFeatureSize,
                        biometricData.FarOffFaceFrontalFaceScore,
                        biometricData.FarOffFaceLeftEyeX,
                        biometricData.FarOffFaceRightEyeX,
                        biometricData.FarOffFaceRoll,
                        biometricData.FarOffFaceScore,
                        biometricData.FarOffFaceLEDState,
                        biometricData.FarOffFaceAlgoVersion);

                completed.EnrolFarOffFaceFeature = createEnrolFaceFeature(biometricData.FarOffFaceFeature);
            }

            completed.FarOffFaceDuplicateUUID = biometricData.FarOffFaceDuplicateUUID;

            completed.ErrorMessage = biometricData.ErrorMessage;
            completed.RecordVersion = biometricData.RecordVersion;

            // An empty temperature becomes 0. Parsing uses the invariant culture.
            completed.Temperature = string.IsNullOrEmpty(biometricData.Temperature) ? 0 : (float)Convert.ToDouble(biometricData.Temperature, CultureInfo.InvariantCulture);
            completed.TemperatureAlarm = biometricData.TemperatureAlarm;
            completed.MaskDetection = biometricData.MaskDetection;

            return completed;
        }

        /// <summary>
        /// A null or empty string yields an EnrolFaceFeature built with a null array. Invalid
        /// Base64 throws FormatException to the caller.
        /// </summary>
        private EnrolFaceFeature createEnrolFaceFeature(string faceFeatureAsBase64)
        {
            byte[] faceFeature = null;

            if (faceFeatureAsBase64 != null && faceFeatureAsBase64.Length > 0)
            {
                faceFeature = Convert.FromBase64String(faceFeatureAsBase64);

            }

            return new EnrolFaceFeature(faceFeature);
        }
        /// <summary>
        /// Decodes the image, optionally converts a YUV frame to a BMP, then flips it if
        /// _verticalFlip is set. It returns null when the input is empty or the conversion rejects
        /// the data.
        /// </summary>
        private byte[] generateBmpFromBase64(string base64, bool checkYUVSub2 = false)
        {
            if (base64 == null || base64.Length <= 0)
            {
                return null;
            }
            //base64 to byte[]
            byte[] irisfaceByte = Convert.FromBase64String(base64);

            if (checkYUVSub2)
            {
                // This may replace the array with a converted BMP, leave it unchanged or set it to
                // null. A null passes through doVerticalFlip unchanged and is returned.
                doCheckYUVSub2AndGenerateBmp(ref irisfaceByte);
            }

            // When checkYUVSub2 is false, the decoded bytes are flipped with no signature check
            // and are read as a BMP header.
            if (_verticalFlip)
            {
                doVerticalFlip(ref irisfaceByte);
            }

            return irisfaceByte;
        }

        /// <summary>
        /// Returns null for empty or undecodable data. The stream stays open for the life of the image.
        /// </summary>
        private Image generateImageFromByteArr(byte[] arr)
        {
            if (arr == null || arr.Length == 0)
            {
                return null;
            }

                try
                {
                    MemoryStream ms = new MemoryStream(arr);
                    return Image.FromStream(ms);
                }
                catch
                {
                    return null;
                }
        }

        /// <summary>
        /// Reports its result only through the ref argument: a new 24-bit BMP for a YUV frame, the
        /// same array for a BMP, or null for anything else.
        /// </summary>
        private void doCheckYUVSub2AndGenerateBmp(ref byte[] tmp)
        {

            if (tmp == null)
            {
                return;
            }

            // Fewer than two bytes cannot hold either signature, so the data is discarded.
            if (tmp.Length < 2)
            {
                tmp = null;
                return;
            }


            // A trailing "YU" marker identifies a raw UYVY frame with a 56-byte footer. Width and
            // height are read little-endian at footer offsets 18 and 22, the same place they sit
            // in a BMP header.
            if (tmp[tmp.Length - 2] == 0x59 && tmp[tmp.Length - 1] == 0x55)
            {
                // 56 bytes is the smallest array from which the footer fields can be read.
                if (tmp.Length < 56)
                {
                    tmp = null;
                    return;
                }

                int footerPos = tmp.Length - 56;
                // Footer bytes D0 02 00 00 give 208 + 2*256 = 720, and C0 03 00 00 give 960.
                int toBufferW = tmp[footerPos + 18] + tmp[footerPos + 18 + 1] * 256 + tmp[footerPos + 18 + 2] * 256 * 256 + tmp[footerPos + 18 + 3] * 256 * 256 * 256;
                int toBufferH = tmp[footerPos + 22] + tmp[footerPos + 22 + 1] * 256 + tmp[footerPos + 22 + 2] * 256 * 256 + tmp[footerPos + 22 + 3] * 256 * 256 * 256;

                // The dimensions are limited to 720x960. The buffer must hold at least W*H bytes
                // of pixel data plus the 54-byte header that the converter copies from position
                // W*H.
                if (toBufferW < 0 || toBufferW > 720 || toBufferH < 0 || toBufferH > 960)
                {
                    tmp = null;
                    return;
                }

                // For 720x960 the frame needs at least 691200 + 54 = 691254 bytes. When the array
                // is exactly W*H plus the 56-byte footer, the 54 bytes at W*H are that footer
                // without its two marker bytes.
                if (tmp.Length < (long)toBufferW * toBufferH + 54)
                {
                    tmp = null;
                    return;
                }

                // The output holds 3 bytes per pixel after the header. For 720x960 that is 54 +
                // 2073600 = 2073654 bytes.
                byte[] ret = new byte[54 + (toBufferW) * (toBufferH) * 3];

                // The bool result is not read. It is false only for null arrays, and neither array
                // can be null at this point.
                rotateLeftYUVSub2toBMP24_PC(tmp, ret, toBufferW, toBufferH);
                tmp = ret;
            }
            else if (tmp[0] == 0x42 && tmp[1] == 0x4d)
            {
                return;
            }
            else
            {
                // Data with neither marker is discarded, so ProcessBiometricData stores no image
                // for it.
                tmp = null;
            }

        }

        /// <summary>
        /// Swaps BMP rows in place, top to bottom. It reads bfOffBits at 10, width at 18, height at
        /// 22 and bit count at 28, all little-endian. Data shorter than 30 bytes is discarded by
        /// setting it to null.
        /// </summary>
        private void doVerticalFlip(ref byte[] tmp)
        {
            if (tmp == null)
            {
                return;
            }

            if (tmp.Length < 30)
            {
                tmp = null;
                return;
            }

            // The header fields are assembled byte by byte in little-endian order. For example,
            // bytes 36 00 00 00 at offset 10 give a pixel offset of 54.
            int offBits = tmp[10] + tmp[11] * 256 + tmp[12] * 256 * 256 + tmp[13] * 256 * 256 * 256;
            int width = tmp[18] + tmp[19] * 256 + tmp[20] * 256 * 256 + tmp[21] * 256 * 256 * 256;
            int height = tmp[22] + tmp[23] * 256 + tmp[24] * 256 * 256 + tmp[25] * 256 * 256 * 256;
            ushort nBitCount = (ushort)(tmp[28] + tmp[29] * 256);
            // Each row is padded to a multiple of 4 bytes, as in every BMP.
            long rowBytes = ((long)width * nBitCount + 31) / 32 * 4;
            int bytesPerLine = (int)rowBytes;
            if (height > 1 && rowBytes > 0)
            {
                // Bounds are checked only when there is more than one row to swap. Out-of-range
                // data becomes null instead of throwing later in the loop.
                if (offBits < 0 || rowBytes > int.MaxValue || offBits + rowBytes * height > tmp.Length)
                {
                    tmp = null;
                    return;
                }
            }

            // Only height / 2 pairs are swapped. For height 5, rows 0 and 4 swap, rows 1 and 3
            // swap, and row 2 stays. A height of 1 or less, including a negative one, runs no
            // iterations and leaves the data unchanged.
            for (int i = 0; i < (height / 2); i++)
            {
                for (int j = 0; j < bytesPerLine; j++)
                {
                    // The padding bytes of each row are swapped along with the pixels, because
                    // bytesPerLine includes them.
                    byte temp = tmp[offBits + j + (height - i - 1) * bytesPerLine];
                    tmp[offBits + j + (height - i - 1) * bytesPerLine] = tmp[offBits + j + i * bytesPerLine];
                    tmp[offBits + j + i * bytesPerLine] = temp;
                }
            }
        }

        /// <summary>
        /// Converts a rotated UYVY (4:2:2) frame into a 24-bit BMP in toBuffer. The source holds
        /// targetW*targetH bytes of pixel data followed by a 54-byte BMP header, which is copied
        /// verbatim to the front of toBuffer. Callers must size toBuffer as 54 + targetW*targetH*3.
        /// </summary>
        private bool rotateLeftYUVSub2toBMP24_PC(byte[] image, byte[] toBuffer, int targetW, int targetH)
        {
            if (image == null || toBuffer == null)
            {
                return false;
            }

            int headLen = 54;

            int i, j, k;
            int r, g, b;
            int img_width;
            int toWidth3;
            int srcH = targetH;
            // W*H is the byte size of the UYVY data, which is W/2 source rows of H pixels at 2
            // bytes each. It is also the offset where the header starts.
            int RGB_size = targetW * targetH;
            // No length check is made here. doCheckYUVSub2AndGenerateBmp has already required at
            // least W*H + 54 bytes.
            for (i = 0; i < headLen; i++)
                toBuffer[i] = image[RGB_size + i];

            toWidth3 = 3 * targetW;

            //================= Invert UYVY YUVSub To ORGBD888 YUV444 ===================
            for (i = 0; i < targetW; i = i + 2)
            {
                // Each source column of width srcH is read as a row, so the image is rotated while
                // it is converted. k is the start of source column i.
                k = i * srcH;
                // One 4-byte UYVY group supplies two vertically adjacent output pixels, rows j and
                // j+1 of column i, so j advances by two.
                for (j = 0; j < targetH; j = j + 2)
                {
                    int posL, posR;
                    int vu1, vu2, vu3, vu4;                //index guide
                    // Output pixels (i, j) and (i, j+1) share one chroma sample. posR is the pixel
                    // directly below posL, one output row (toWidth3 bytes) further on.
                    posL = j * toWidth3 + i * 3;
                    posR = posL + toWidth3;
                    // Each source pixel takes 2 bytes, so the group for pixel j of source row i/2
                    // starts at i*H + 2j. For H=960, i=2 and j=4 this gives 1928.
                    img_width = k + (j << 1);
                    // The 4-byte group is U, Y0, V, Y1. Luma is offset by 16 and chroma by 128, as
                    // in limited-range BT.601.
                    vu1 = image[img_width + 1] - 16;	//Y0
                    vu2 = image[img_width] - 128;		//Cb or U
                    vu3 = image[img_width + 2] - 128;	//Cr or V
                    //////////////// 1 pixel //////////////

                    b = ((298 * vu1 + 409 * vu3 + 128) >> 8);
                    g = ((298 * vu1 - 100 * vu2 - 208 * vu3 + 128) >> 8);
                    r = ((298 * vu1 + 516 * vu2 + 128) >> 8);

                    // Saturated chroma can push a result below 0 or above 255, so each channel is
                    // clamped before the byte cast.
                    if (b < 0)
                        b = 0;
                    else if (b > 0xff)
                        b = 0xff;
                    if (g < 0)
                        g = 0;
                    else if (g > 0xff)
                        g = 0xff;
                    if (r < 0)
                        r = 0;
                    else if (r > 0xff)
                        r = 0xff;
                    // The write order is r,g,b, although the BMP memory order is B,G,R. The labels
                    // for the b and r formulas are swapped to match, so the stored bytes come out
                    // correct.
                    toBuffer[headLen + posL] = (byte)r;
                    toBuffer[headLen + posL + 1] = (byte)g;
                    toBuffer[headLen + posL + 2] = (byte)b;

                    //////////////// 1 pixel //////////////
                    vu4 = image[img_width + 3] - 16;	//Y1

                    b = ((298 * vu4 + 409 * vu3 + 128) >> 8);
                    g = ((298 * vu4 - 100 * vu2 - 208 * vu3 + 128) >> 8);
                    r = ((298 * vu4 + 516 * vu2 + 128) >> 8);

                    if (b < 0)
                        b = 0;
                    else if (b > 0xff)
                        b = 0xff;
                    if (g < 0)
                        g = 0;
                    else if (g > 0xff)
                        g = 0xff;
                    if (r < 0)
                        r = 0;
                    else if (r > 0xff)
                        r = 0xff;
                    toBuffer[headLen + posR] = (byte)r;
                    toBuffer[headLen + posR + 1] = (byte)g;
                    toBuffer[headLen + posR + 2] = (byte)b;
                }
            }

            //================= Invert UYVY YUVSub To ORGBD888 YUV444 ===================

            for (i = 0; i < targetH; i++)
            {

                int temp;
                k = i * toWidth3;
                // For width 6, columns 1 and 3 are averaged here and column 5 is handled below.
                // For width 5, columns 1 and 3 are averaged, and column 4 was already set by the
                // first pass.
                for (j = 1; j < (targetW - 1); j = j + 2)
                {
                    temp = j * 3;
                    // Each byte is the floor of its neighbours' mean, so 100 and 201 give 150.
                    // This works per channel because B, G and R sit at matching offsets in each
                    // neighbour.
                    toBuffer[headLen + k + temp] = (byte)((toBuffer[headLen + k + temp - 3] + toBuffer[headLen + k + temp + 3]) >> 1);
                    toBuffer[headLen + k + temp + 1] = (byte)((toBuffer[headLen + k + temp - 2] + toBuffer[headLen + k + temp + 4]) >> 1);
                    toBuffer[headLen + k + temp + 2] = (byte)((toBuffer[headLen + k + temp - 1] + toBuffer[headLen + k + temp + 5]) >> 1);
                }

                // For an even width the last column is odd and has no right neighbour, so it
                // copies the column to its left.
                if ((targetW % 2 == 0))
                {
                    temp = (targetW - 1) * 3;
                    toBuffer[headLen + k + temp] = toBuffer[headLen + k + temp - 3];
                    toBuffer[headLen + k + temp + 1] = toBuffer[headLen + k + temp - 2];
                    toBuffer[headLen + k + temp + 2] = toBuffer[headLen + k + temp - 1];
                }
            }

            // Returns true whenever both arrays are non-null. The conversion itself reports no
            // other outcome.
            return true;
        }
    }
}

/*
 * Lists, reads, adds, updates, deletes and duplicate-checks face records on the device through the
 * shared DeviceLockingConnection. Each call runs CheckConnection and passes the connection's
 * LockUID, and data is converted between the Face entity and the FaceData packet in both
 * directions. Status numbers are found by searching exception text: "404" becomes a "does not
 * exist" error, and "406" and "409" on add become range and duplicate errors. These errors are
 * thrown from catch blocks, so they skip HandleException and reach the caller directly. Every
 * other failure goes to HandleException. After that, list methods return whatever was gathered and
 * single-item methods return null or an empty string.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Channels;
using AlraTo.Client.Packets;
using AlraTo.Client.Entities;
using AlraTo.Client.Exceptions;

namespace AlraTo.Client.Operators
{
    class FaceOperations : OperationsBase
    {

        public FaceOperations(DeviceLockingConnection emaLockingConnection)
        {
            _umxLockingConnection = emaLockingConnection;
        }

        /// <summary>
        /// Requests pages starting at 1 and appends every converted item. It stops when HasMore is
        /// false, a page is empty, or the response or its Items is null. For example, pages of 3, 3
        /// and 0 items with HasMore true end after the third request with 6 faces.
        /// </summary>
        public List<Face> GetFaces()
        {
            List<Face> result = new List<Face>();
            try
            {
                CheckConnection();
                int page = 1;
                bool hasMore = true;
                while (hasMore)
                {
                    CommonCollectionResponseData<FaceData> data = _umxLockingConnection.Client.GetFaces(_umxLockingConnection.LockUID, page);
                    if (data != null && data.Items != null)
                    {
                        foreach (FaceData face in data.Items)
                        {
                            result.Add(ConvertFaceData(face));
                        }
                        // Requiring Any() ends the loop on an empty page even if the device still
                        // reports HasMore true.
                        hasMore = data.HasMore && data.Items.Any();
                        page++;
                    }
                    else
                    {
                        hasMore = false;
                    }
                }
            }

            catch (Exception e)
            {
                // Faces gathered before a failure stay in result, so a returning HandleException
                // yields a partial list.
                _umxLockingConnection.HandleException(e);
            }
            return result;
        }

        /// <summary>
        /// Fetches one user's faces in a single request, with no paging.
        /// </summary>
        public List<Face> GetFaces(string userUID)
        {
            List<Face> result = new List<Face>();
            try
            {
                CheckConnection();
                CommonCollectionResponseData<FaceData> data = _umxLockingConnection.Client.GetFaces(_umxLockingConnection.LockUID, userUID);
                if (data != null && data.Items != null)
                {
                    foreach (FaceData face in data.Items)
                    {
                        result.Add(ConvertFaceData(face));
                    }
                }
            }
            catch (System.ServiceModel.EndpointNotFoundException e)
            {
                // On the network path, the 404 is read from the inner exception's message. Over
                // USB, it is read from the UsbConditionException's own message. The same split
                // repeats in the methods below.
                if (e.InnerException.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("Face " + userUID + " does not exist");
                else
                    _umxLockingConnection.HandleException(e);
            }
            catch (AlraTo.Client.Exceptions.UsbConditionException e)
            {
                if (e.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("Face " + userUID + " does not exist");
                else
                    _umxLockingConnection.HandleException(e);
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
            return result;
        }

        /// <summary>
        /// The response goes straight into ConvertFaceData. A null response therefore fails inside
        /// the try, goes to HandleException and leaves result null.
        /// </summary>
        public Face GetFace(string faceUID, int subId)
        {
            Face result = null;
            try
            {
                CheckConnection();
                FaceData data = _umxLockingConnection.Client.GetFace(_umxLockingConnection.LockUID, faceUID, subId);
                result = ConvertFaceData(data);
            }
            catch (System.ServiceModel.EndpointNotFoundException e)
            {
                if (e.InnerException.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("Face uuid " + faceUID+ ", subId " + subId + " does not exist");
                else
                    _umxLockingConnection.HandleException(e);
            }
            catch (AlraTo.Client.Exceptions.UsbConditionException e)
            {
                if (e.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("Face uuid " + faceUID + ", subId " + subId + " does not exist");
                else
                    _umxLockingConnection.HandleException(e);
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
            return result;
        }

        /// <summary>
        /// Here the status codes arrive as a ProtocolException rather than an
        /// EndpointNotFoundException.
        /// </summary>
        public void AddFace(Face face)
        {
            try
            {
                CheckConnection();
                _umxLockingConnection.Client.AddFace(_umxLockingConnection.LockUID, ConvertFace(face));
            }
            catch (System.ServiceModel.ProtocolException e)
            {
                // "406" is tested before "409", so a message containing both is reported as range
                // exceeded.
                if (e.Message.Contains("406"))
                    throw new DeviceInvalidOperationException("The face addition range has been exceeded.");
                else if (e.Message.Contains("409"))
                    throw new DeviceInvalidOperationException("Face " + face.UserID + " already exists");
                else
                    _umxLockingConnection.HandleException(e);
            }
            catch (AlraTo.Client.Exceptions.UsbConditionException e)
            {
                if (e.Message.Contains("406"))
                    throw new DeviceInvalidOperationException("The face addition range has been exceeded.");
                else if (e.Message.Contains("409"))
                    throw new DeviceInvalidOperationException("Face " + face.UserID + " already exists");
                else
                    _umxLockingConnection.HandleException(e);
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
        }

        /// <summary>
        /// A face is identified by the pair of faceUID and subId. The error message names only
        /// faceUID.
        /// </summary>
        public void DeleteFace(string faceUID, int subId)
        {
            try
            {
                CheckConnection();
                _umxLockingConnection.Client.DeleteFace(_umxLockingConnection.LockUID, faceUID, subId);
            }
            catch (System.ServiceModel.EndpointNotFoundException e)
            {
                if (e.InnerException.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("Face " + faceUID + " does not exist");
                else
                    _umxLockingConnection.HandleException(e);
            }
            catch (AlraTo.Client.Exceptions.UsbConditionException e)
            {
                if (e.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("Face " + faceUID + " does not exist");
                else
                    _umxLockingConnection.HandleException(e);
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
        }

        /// <summary>
        /// The target is addressed by the UserID and SubId of the same object that supplies the new
        /// data, so this call cannot change those two fields.
        /// </summary>
        public void UpdateFace(Face face)
        {
            try
            {
                CheckConnection();
                _umxLockingConnection.Client.UpdateFace(_umxLockingConnection.LockUID, face.UserID, face.SubId, ConvertFace(face));
            }
            catch (System.ServiceModel.EndpointNotFoundException e)
            {
                if (e.InnerException.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("Face id " + face.UserID + " does not exist");
                else
                    _umxLockingConnection.HandleException(e);
            }
            catch (AlraTo.Client.Exceptions.UsbConditionException e)
            {
                if (e.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("Face id " + face.UserID + " does not exist");
                else
                    _umxLockingConnection.HandleException(e);
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            } 
        }

        /// <summary>
        /// Returns the device's duplicateUUID from the duplicate check, which may itself be null or
        /// empty. An empty string is returned when the response is null or after a handled failure.
        /// </summary>
        public String IsExistTemplate(Face face)
        {
            try
            {
                CheckConnection();

                DupUUIDResponseData rs = _umxLockingConnection.Client.IsExistFaceTemplate(_umxLockingConnection.LockUID, ConvertFace(face));
                if (rs == null)
                {
                    return "";
                }
                else
                {
                    return rs.duplicateUUID;
                }
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
            return "";
        }

        /// <summary>
        /// Copies every entity metric, including FaceLEDState and FaceAlgoVersion, into the packet.
        /// The feature bytes are base64-encoded only when both the wrapper and its array are
        /// present.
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
            faceData.FaceLEDState = face.FaceLEDState;
            if (face.EnrolFaceFeature != null && face.EnrolFaceFeature.FaceFeature != null)
            {
                faceData.FaceFeature = Convert.ToBase64String(face.EnrolFaceFeature.FaceFeature);
            }
            faceData.FaceAlgoVersion = face.FaceAlgoVersion;
            return faceData;
        }

        /// <summary>
        /// Explicit casts adapt the packet's numeric fields to the entity's int and float
        /// properties. A null faceData throws here.
        /// </summary>
        private Face ConvertFaceData(FaceData faceData)
        {
            Face face = new Face()
            {
                UserID= faceData.UserUUID,
                SubId= faceData.SubId,
                FaceEyeWidth = faceData.FaceEyeWidth,
                FaceFeatureSize = (int)faceData.FaceFeatureSize,
                FaceFrontalScore = (float)faceData.FaceFrontalScore,
                FaceLeftEyeX = faceData.FaceLeftEyeX,
                FaceRightEyeX = faceData.FaceRightEyeX,
                FaceRoll = (float)faceData.FaceRoll,
                FaceScore = (float)faceData.FaceScore,
                FaceLEDState = faceData.FaceLEDState,
                EnrolFaceFeature = CreateEnrolFaceFeature(faceData.FaceFeature),
                FaceAlgoVersion = faceData.FaceAlgoVersion
            };
            return face;
        }

        /// <summary>
        /// Null or empty text gives a wrapper around a null array, so converted faces always carry
        /// a non-null EnrolFaceFeature. For example, "AQID" decodes to the 3 bytes 1, 2, 3.
        /// </summary>
        private EnrolFaceFeature CreateEnrolFaceFeature(string faceFeatureAsBase64)
        {
            byte[] faceFeature = null;
            if (faceFeatureAsBase64 != null && faceFeatureAsBase64.Length > 0)
            {
                faceFeature = Convert.FromBase64String(faceFeatureAsBase64);
            }

            return new EnrolFaceFeature(faceFeature);
        }

    }
}

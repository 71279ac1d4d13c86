using Newtonsoft.Json;
using AlraTo.Client.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlraTo.Client.CLib_Operators
{
    /// <summary>
    /// This class has been made to handle the face operations of the face reader.
    /// FaceOperator being an operator is internal to the assembly and can't be 
    /// accessed from outside the DLL
    /// So, FaceOperator can't be instantiated directly from main application.
    /// </summary>
    class FaceOperator : OperatorBase
    {
        /// <summary>
        /// Constructor for the FaceOperator.
        /// </summary>
        /// <param name="lockingConnection">Via own UMXCLockingConnection 
        /// instance. This is used when making calls to the libUMXClient.</param>
        public FaceOperator(UMXCLockingConnection lockingConnection) { Init(lockingConnection); }

        /// <summary>
        /// Retrieves all faces.
        /// </summary>
        /// <returns>All faces as a list</returns>
        public List<Face> GetAllFaces()
        {
            // Faces are fetched and failures are raised through HandleException, but the
            // collection is not converted and the method returns null in every case.
            CheckLockState();

            FACE_DATA_COLLECTION data = new FACE_DATA_COLLECTION();

            int result = UMXPrevLib.umxc_getFaces(PrevHandle, IPAddress, LockUID, ref data);

            _lockingConnection.HandleException(result);

            return null;
        }

        /// <summary>
        /// Retrieves faces. If no faces belonging to the supplied faceUID string 
        /// is found, returns an empty list instead.
        /// </summary>
        /// <param name="faceUID">String id of a face</param>
        /// <returns>Faces as a list</returns>
        public List<Face> GetFaces(string faceUID)
        {
            CheckLockState();

            List<Face> faceClasses = new List<Face>();

            FACE_DATA_COLLECTION faceDataArray = new FACE_DATA_COLLECTION();

            // A lookup that matches nothing comes back with count zero, so the loop below is
            // skipped and an empty list is returned, not null.
            int result = UMXPrevLib.umxc_getFacesByUUID(PrevHandle, IPAddress, LockUID, faceUID, ref faceDataArray);

            _lockingConnection.HandleException(result);

            // Only the first count entries of faces are filled in by the library. Entries past
            // count must not be read.
            for (int i = 0; i < faceDataArray.count; ++i)
            {
                faceClasses.Add(ConvertFaceClass(faceDataArray.faces[i]));
            }

            return faceClasses;
        }

        /// <summary>
        /// Adds a face.
        /// </summary>
        /// <param name="face">Face to add</param>
        public void AddFace(Face face)
        {
            CheckLockState();
            // The face is converted to the library's struct before the call. Updating a face uses
            // the same conversion, so both calls send the same field layout.
            int result = UMXPrevLib.umxc_addFace(PrevHandle, IPAddress, LockUID, ConvertFaceStruct(face));

            _lockingConnection.HandleException(result);
        }

        /// <summary>
        /// Deletes a face.
        /// </summary>
        /// <param name="faceUID">String id of a face</param>
        public void DeleteFace(string faceUID, int subId)
        {
            // A face is identified by its user UUID plus subId, so one user can hold several faces
            // that are deleted one at a time.
            CheckLockState();
            int result = UMXPrevLib.umxc_deleteFace(PrevHandle, IPAddress, LockUID, faceUID, subId);

            _lockingConnection.HandleException(result);
        }

        /// <summary>
        /// Updates an existing face.
        /// </summary>
        /// <param name="face">Face to update</param>
        public void UpdateFace(Face face)
        {
            CheckLockState();
            int result = UMXPrevLib.umxc_updateFace(PrevHandle, IPAddress, LockUID, ConvertFaceStruct(face));

            _lockingConnection.HandleException(result);
        }

        /// <summary>
        /// This method wraps all the properties of the Face object into 
        /// a FACE_DATA object so that the DLL can understand it.
        /// </summary>
        /// <param name="face">The Face object that needs to be converted</param>
        /// <returns>Returns the converted object</returns>
        private FACE_DATA ConvertFaceStruct(Face face)
        {
            FACE_DATA faceData = new FACE_DATA();

            faceData.userUUID = face.UserID;

            faceData.subId = face.SubId;

            faceData.faceEyeWidth = face.FaceEyeWidth;
            faceData.faceFeatureSize = face.FaceFeatureSize;
            faceData.faceFrontalScore = face.FaceFrontalScore;
            faceData.faceLeftEyeX = face.FaceLeftEyeX;
            faceData.faceRightEyeX = face.FaceRightEyeX;
            faceData.faceRoll = face.FaceRoll;
            faceData.faceScore = face.FaceScore;
            faceData.faceLEDState = face.FaceLEDState;

            if (face.EnrolFaceFeature != null && face.EnrolFaceFeature.FaceFeature != null)
            {
                // The feature buffer is always exactly 8193 bytes. The source array must hold at
                // least that many bytes, or BlockCopy throws ArgumentException.
                faceData.faceFeature = new byte[8193];
                Buffer.BlockCopy(face.EnrolFaceFeature.FaceFeature, 0, faceData.faceFeature, 0, 8193);
            }

            return faceData;
        }

        /// <summary>
        /// Reverse of ConvertFaceStruct. The raw faceFeature bytes are wrapped in an
        /// EnrolFaceFeature as they come, with no size check.
        /// </summary>
        private Entities.Face ConvertFaceClass(FACE_DATA faceData)
        {
            Face face = new Face()
            {
                UserID = faceData.userUUID,
                SubId = faceData.subId,
                FaceEyeWidth = faceData.faceEyeWidth,
                FaceFeatureSize = faceData.faceFeatureSize,
                FaceFrontalScore = faceData.faceFrontalScore,
                FaceLeftEyeX = faceData.faceLeftEyeX,
                FaceRightEyeX = faceData.faceRightEyeX,
                FaceRoll = faceData.faceRoll,
                FaceScore = faceData.faceScore,
                FaceLEDState = faceData.faceLEDState,
                EnrolFaceFeature = new EnrolFaceFeature(faceData.faceFeature)
            };

            return face;
        }
    }
}

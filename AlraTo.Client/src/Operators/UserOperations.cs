/*
 * Reads and writes user records through a web-service client held by the shared
 * DeviceLockingConnection. Each public method calls CheckConnection, passes the connection's
 * LockUID with its request, and converts between the client entities (User, Subject, Face, Card,
 * UserInfo) and the wire types (UserData, UserFaceData, UserCardData). Outgoing records are built
 * by ConvertToUserData with ConvertFacesData and ConvertCardDatss, and incoming ones by
 * ConvertToUser with ConvertToFaces and ConvertToCards. Errors go to the connection's
 * HandleException, except where AddUser and DeleteUser first turn certain status codes in the
 * exception text into DeviceInvalidOperationException.
 */
using AlraTo.Client.Entities;
using System.ServiceModel.Channels;
using System;
using AlraTo.Client.Packets;
using System.Collections.Generic;
using AlraTo.Client.Exceptions;
using System.ServiceModel;

namespace AlraTo.Client.Operators
{
    /// <summary>
    /// Performs user operations over the web-service client, mapping transport errors through the
    /// locking connection's HandleException.
    /// </summary>
    internal class UserOperations : OperationsBase
    {
        /// <summary>
        /// The locking connection passed in is the only state this class keeps; every operation
        /// reads its Client and LockUID, so it must already be set up before any call.
        /// </summary>
        public UserOperations(DeviceLockingConnection emaLockingConnection)
        {
            _umxLockingConnection = emaLockingConnection;
        }

        public User GetUser(string uuid)
        {
            User user = null;

            try
            {
                // CheckConnection is called inside the try, so a failed connection check also ends
                // up in HandleException rather than escaping directly.
                CheckConnection();

                UserData tmp = _umxLockingConnection.Client.GetUser(_umxLockingConnection.LockUID, uuid);

                // A response with no UUID is treated as "user not found" and yields null instead
                // of an empty User.
                if (tmp == null || string.IsNullOrEmpty(tmp.UserUUID))
                {
                    return null;
                }

                user = ConvertToUser(tmp);

            }
            catch (Exception e)
            {
                // If HandleException returns without throwing, user is still null here, so the
                // caller gets the same null as for a user that was not found.
                _umxLockingConnection.HandleException(e);
            }

            return user;
        }

        /// <summary>
        /// Returns null when the service sends no user list, but an empty or partial list when some
        /// entries lack a UUID; those are skipped.
        /// </summary>
        public List<User> GetUsers(List<string> list)
        {
            List<User> users = null;

            try
            {
                CheckConnection();

                UserIDsData userIDs = new UserIDsData();

                // A null list throws NullReferenceException inside the try, and that exception is
                // passed to HandleException like a service error.
                foreach (string uuid in list)
                {
                    userIDs.UUIDs.Add(uuid);
                }

                UsersData tmp = _umxLockingConnection.Client.GetUsers(_umxLockingConnection.LockUID, userIDs);

                if (tmp == null || tmp.Users == null)
                {
                    return null;
                }

                users = new List<User>();

                foreach (UserData data in tmp.Users)
                {
                    if (!string.IsNullOrEmpty(data.UserUUID))
                    {
                        users.Add(ConvertToUser(data));
                    }
                }
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }

            return users;
        }

        /// <summary>
        /// Unlike the UUID overload, this returns an empty list on a null response and does not
        /// filter entries without a UUID.
        /// </summary>
        public List<User> GetUsers(int page, int pageSize)
        {
            // The list is created before the try, so a failure that HandleException does not
            // rethrow returns an empty list rather than null.
            List<User> users = new List<User>();

            try
            {
                CheckConnection();

                // page and pageSize are passed through unchecked; any limits on them are enforced
                // by the service.
                CommonCollectionResponseData<UserData> tmp = _umxLockingConnection.Client.GetUsers(_umxLockingConnection.LockUID, page, pageSize);

                if (tmp != null && tmp.Items != null)
                {
                    foreach (UserData data in tmp.Items)
                    {
                        users.Add(ConvertToUser(data));
                    }
                }
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }

            return users;
        }

        /// <summary>
        /// Fetches 50 users per request from page 1 until the service clears HasMore; a null page
        /// also ends the loop, so a partial list can be returned without error.
        /// </summary>
        public List<User> GetAllUsers()
        {
            List<User> users = new List<User>();

            try
            {
                CheckConnection();

                int page = 1;
                int pageSize = 50;

                bool loop = true;
                while (loop)
                {
                    CommonCollectionResponseData<UserData> tmp = _umxLockingConnection.Client.GetUsers(_umxLockingConnection.LockUID, page, pageSize);

                    if (tmp != null && tmp.Items != null)
                    {
                        foreach (UserData data in tmp.Items)
                        {
                            users.Add(ConvertToUser(data));
                        }

                        // page advances only after a page with items. For example, if the service
                        // reports HasMore on pages 1 and 2 and clears it on page 3, exactly three
                        // requests are made and their items are concatenated in page order.
                        loop = tmp.HasMore;
                        page++;
                    }
                    else
                    {
                        loop = false;
                    }

                }
            }
            catch (Exception e)
            {
                // Users gathered from earlier pages stay in the list, so if HandleException does
                // not rethrow, the caller receives the pages read before the failure.
                _umxLockingConnection.HandleException(e);
            }

            return users;
        }

        public void AddUser(User user)
        {
            try
            {
                CheckConnection();

                // ConvertToUserData runs inside the try, so a User missing Subject or UserInfo
                // fails here and that error reaches the final catch.
                _umxLockingConnection.Client.AddUser(_umxLockingConnection.LockUID, this.ConvertToUserData(user));
            }
            catch (ProtocolException ex)
            {
                // The status is recognised only by searching the exception message for "400" or
                // "409". A 400 becomes "registration failed", a 409 becomes "already exists", and
                // any other message goes to HandleException.
                if (ex.Message.Contains("400"))
                {
                    // These exceptions are thrown directly from the catch block and do not pass
                    // through HandleException.
                    throw new DeviceInvalidOperationException("User uuid " + user.UserUID + " registration failed");
                }
                else if (ex.Message.Contains("409"))
                {
                    throw new DeviceInvalidOperationException("User uuid " + user.UserUID + " already exists");
                }
                else
                {
                    _umxLockingConnection.HandleException(ex);
                }
            }
            catch (UsbConditionException scEx)
            {
                // UsbConditionException gets the same mapping from message text as
                // ProtocolException above, so both kinds of failure report the same two messages.
                if (scEx.Message.Contains("400"))
                {
                    throw new DeviceInvalidOperationException("User uuid " + user.UserUID + " registration failed");
                }
                else if (scEx.Message.Contains("409"))
                {
                    throw new DeviceInvalidOperationException("User uuid " + user.UserUID + " already exists");
                }
                else
                {
                    _umxLockingConnection.HandleException(scEx);
                }
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
        }

        public void AddUsers(List<User> users)
        {
            try
            {

                CheckConnection();

                UsersData datas = new UsersData();

                foreach (User user in users)
                {
                    // The whole batch is converted before anything is sent, so a conversion error
                    // on any single user means no request is made.
                    datas.Users.Add(this.ConvertToUserData(user));
                }

                // All users go out in one request, unlike AddUser, and no 400 or 409 mapping is
                // done for the batch.
                _umxLockingConnection.Client.AddUsers(_umxLockingConnection.LockUID, datas);
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
        }

        public void DeleteUser(string uuid)
        {
            try
            {
                CheckConnection();

                _umxLockingConnection.Client.DeleteUser(_umxLockingConnection.LockUID, uuid);
            }
            catch (ProtocolException ex)
            {
                // Here a ProtocolException goes straight to HandleException; only
                // endpoint-not-found and UsbConditionException are checked for a 404.
                _umxLockingConnection.HandleException(ex);
            }
            catch (EndpointNotFoundException dnfEx)
            {
                // For EndpointNotFoundException the "404" is looked for in the inner exception's
                // message rather than in the outer one.
                if (dnfEx.InnerException.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("User uuid " + uuid + " does not exist");
                }
                else
                {
                    _umxLockingConnection.HandleException(dnfEx);
                }
            }
            catch (UsbConditionException scEx)
            {
                // UsbConditionException is checked in its own message, the same way AddUser checks
                // it.
                if (scEx.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("User uuid " + uuid + " does not exist");
                }
                else
                {
                    _umxLockingConnection.HandleException(scEx);
                }
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
        }

        public void DeleteUsers(List<string> users)
        {
            try
            {
                CheckConnection();

                UserIDsData datas = new UserIDsData();

                // An empty list still sends a request, carrying no UUIDs.
                if (users.Count > 0)
                {
                    foreach (string uuid in users)
                    {
                        datas.UUIDs.Add(uuid);
                    }
                }

                // All UUIDs go in one request; for a null list, Count throws inside the try and
                // nothing is sent.
                _umxLockingConnection.Client.DeleteUsers(_umxLockingConnection.LockUID, datas);
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
        }

        #region private methods
        /// <summary>
        /// Subject and UserInfo are dereferenced without null checks, so both must be set;
        /// templates and faces are optional.
        /// </summary>
        private UserData ConvertToUserData(User user)
        {
            UserData usrData = new UserData();

            usrData.UserUUID = user.UserUID;
            usrData.RecordVersion = user.Subject.RecordVersion;

            usrData.FirstName = user.Subject.FirstName;
            usrData.LastName = user.Subject.LastName;
            usrData.WiegandFacility = user.Subject.WiegandFacility;
            usrData.WiegandSite = user.Subject.WiegandSite;
            usrData.WiegandCode = user.Subject.WiegandCode;
            usrData.WiegandCustom = user.Subject.WiegandCustom;

            // If EnrolTemplate is null, neither eye template is set, so both wire fields keep
            // their default.
            if (user.Subject.EnrolTemplate != null)
            {
                if (user.Subject.EnrolTemplate.LeftEyeTemplate != null)
                {
                    // Eye templates travel as Base64 strings; a null template leaves the field
                    // unset rather than empty.
                    usrData.LeftEyeTemplate = Convert.ToBase64String(user.Subject.EnrolTemplate.LeftEyeTemplate);
                }

                if (user.Subject.EnrolTemplate.RightEyeTemplate != null)
                {
                    usrData.RightEyeTemplate = Convert.ToBase64String(user.Subject.EnrolTemplate.RightEyeTemplate);
                }
            }

            usrData.MatchUntil = user.Subject.MatchUntil;
            usrData.AccessAllowed = user.Subject.AccessAllowed;
            // The image paths come from User itself, not Subject, whereas the CLib converter
            // always sends empty paths.
            usrData.LeftImagePath = user.LeftImagePath;
            usrData.RightImagePath = user.RightImagePath;

            // When user.Faces is null, usrData.Faces is left unset rather than set to an empty
            // list, even though ConvertFacesData would return one.
            if (user.Faces != null)
            {
                usrData.Faces = new List<UserFaceData>();            
                usrData.Faces = this.ConvertFacesData(user.Faces);
            }

            usrData.Card = user.UserInfo.Card;
            usrData.Pin = user.UserInfo.Pin;
            usrData.Admin = user.UserInfo.Admin;
            usrData.GroupIndex = user.UserInfo.GroupIndex;
            usrData.ByPassCard = user.UserInfo.ByPassCard;
            usrData.Indivisual = user.UserInfo.Indivisual;
            usrData.ThreeOutStatus = user.UserInfo.ThreeOutStatus;
            usrData.ThreeOutAccessAllowed = user.UserInfo.ThreeOutAccessAllowed;
            usrData.JobCode = user.UserInfo.JobCode;
            usrData.TimeScheduleCode = user.UserInfo.TimeScheduleCode;
            usrData.APBStatus = user.UserInfo.APBStatus;
            usrData.Message = user.UserInfo.Message;
            
            // Null Cards becomes an empty list, so the service always receives a card array.
            usrData.Cards = this.ConvertCardDatss(user.Cards);

            // AuthPeriod is sent only when the user has one; only the start, end and Used values
            // are copied.
            if (user.AuthPeriod != null)
            {
                usrData.AuthPeriod = new UserAuthPeriodData();
                usrData.AuthPeriod.StartDateTime = user.AuthPeriod.StartDateTime;
                usrData.AuthPeriod.EndDateTime = user.AuthPeriod.EndDateTime;
                usrData.AuthPeriod.Used = user.AuthPeriod.Used;
            }

            return usrData;
        }

        /// <summary>
        /// Always builds Subject, EnrolTemplate and UserInfo so callers can read them without null
        /// checks; Faces can still be null when the response has none.
        /// </summary>
        private User ConvertToUser(UserData usrData)
        {
            User user = new User();

            user.UserUID = usrData.UserUUID;
            user.Subject = new AlraTo.Client.Entities.Subject();
            user.Subject.RecordVersion = usrData.RecordVersion;
            user.Subject.FirstName = usrData.FirstName;
            user.Subject.LastName = usrData.LastName;
            user.Subject.WiegandFacility = usrData.WiegandFacility;
            user.Subject.WiegandSite = usrData.WiegandSite;
            user.Subject.WiegandCode = usrData.WiegandCode;
            user.Subject.WiegandCustom = usrData.WiegandCustom;
            user.Subject.EnrolTemplate = new AlraTo.Client.Entities.EnrolTemplate();
            // The Base64 text is passed on as received; a missing template arrives as a null
            // string on these properties.
            user.Subject.EnrolTemplate.LeftEyeTemplateAsBase64 = usrData.LeftEyeTemplate;
            user.Subject.EnrolTemplate.RightEyeTemplateAsBase64 = usrData.RightEyeTemplate;
            user.Subject.MatchUntil = usrData.MatchUntil;
            user.Subject.AccessAllowed = usrData.AccessAllowed;
            user.LeftImagePath = usrData.LeftImagePath;
            user.RightImagePath = usrData.RightImagePath;

            user.Faces = new List<AlraTo.Client.Entities.Face>();            
            // The list created above is replaced by this result, which is null for a null input.
            user.Faces = this.ConvertToFaces(usrData.Faces);

            // UserInfo.UUID is not filled here, so the user's id is available only as
            // user.UserUID.
            user.UserInfo = new UserInfo();
            user.UserInfo.Card = usrData.Card;
            user.UserInfo.Pin = usrData.Pin;
            user.UserInfo.Admin = usrData.Admin;
            user.UserInfo.GroupIndex = usrData.GroupIndex;
            user.UserInfo.ByPassCard = usrData.ByPassCard;
            user.UserInfo.Indivisual = usrData.Indivisual;
            user.UserInfo.ThreeOutStatus = usrData.ThreeOutStatus;
            user.UserInfo.ThreeOutAccessAllowed = usrData.ThreeOutAccessAllowed;
            user.UserInfo.JobCode = usrData.JobCode;
            user.UserInfo.TimeScheduleCode = usrData.TimeScheduleCode;
            user.UserInfo.APBStatus = usrData.APBStatus;
            user.UserInfo.Message = usrData.Message;

            // ConvertToCards never returns null, so user.Cards is always a list, possibly empty.
            user.Cards = this.ConvertToCards(usrData.Cards);

            // Without an AuthPeriod in the response, user.AuthPeriod is left at its default rather
            // than an empty period.
            if (usrData.AuthPeriod != null)
            {
                user.AuthPeriod = new UserAuthPeriod();
                user.AuthPeriod.StartDateTime = usrData.AuthPeriod.StartDateTime;
                user.AuthPeriod.EndDateTime = usrData.AuthPeriod.EndDateTime;
                user.AuthPeriod.Used = usrData.AuthPeriod.Used;
            }

            return user;
        }       

        /// <summary>
        /// Null input yields an empty list; face scores are widened to double for the wire format.
        /// </summary>
        private List<UserFaceData> ConvertFacesData(List<AlraTo.Client.Entities.Face> faces)
        {
            List<UserFaceData> list = new List<UserFaceData>();

            if (faces == null)               
            {
                return list;
            }

            foreach (AlraTo.Client.Entities.Face face in faces)
            {
                UserFaceData data = new UserFaceData();

                // Each face's SubID travels with it, but the face's UserID is not copied into the
                // wire data.
                data.SubID = face.SubId;
                data.FaceEyeWidth = face.FaceEyeWidth;
                data.FaceFeatureSize = face.FaceFeatureSize;
                data.FaceFrontalScore = (double)face.FaceFrontalScore;
                data.FaceLeftEyeX = (int)face.FaceLeftEyeX;
                data.FaceRightEyeX = (int)face.FaceRightEyeX;
                data.FaceRoll = (double)face.FaceRoll;
                data.FaceScore = (double)face.FaceScore;
                data.FaceLEDState = face.FaceLEDState;

                if (face.EnrolFaceFeature != null)
                {
                    if (face.EnrolFaceFeature.FaceFeature != null)
                    {
                        // The raw feature bytes are Base64-encoded in full, unlike the CLib path,
                        // which copies them into a fixed 8193-byte buffer.
                        data.FaceFeature = System.Convert.ToBase64String(face.EnrolFaceFeature.FaceFeature);
                    }
                }

                // FaceAlgoVersion is copied unchanged in both directions.
                data.FaceAlgoVersion = face.FaceAlgoVersion;

                list.Add(data);
            }

            return list;
        }

        /// <summary>
        /// Returns null for a null list, unlike the card converters which return an empty one.
        /// </summary>
        private List<AlraTo.Client.Entities.Face> ConvertToFaces(List<UserFaceData> faces)
        {
            if (faces == null)
            {
                return null;
            }

            List<AlraTo.Client.Entities.Face> list = new List<AlraTo.Client.Entities.Face>();


            foreach (UserFaceData data in faces)
            {
                AlraTo.Client.Entities.Face face = new AlraTo.Client.Entities.Face();

                face.SubId = data.SubID;
                face.FaceEyeWidth = data.FaceEyeWidth;
                // The scores are narrowed back to float; a value that started as a float comes
                // back exact as long as the service returns the double unchanged.
                face.FaceFeatureSize = (int)data.FaceFeatureSize;
                face.FaceFrontalScore = (float)data.FaceFrontalScore;
                face.FaceLeftEyeX = (int)data.FaceLeftEyeX;
                face.FaceRightEyeX = (int)data.FaceRightEyeX;
                face.FaceRoll = (float)data.FaceRoll;
                face.FaceScore = (float)data.FaceScore;
                face.FaceLEDState = data.FaceLEDState;
                // Faces without feature data keep EnrolFaceFeature null.
                if (string.IsNullOrEmpty(data.FaceFeature) == false)
                {
                    // The feature is handed to EnrolFaceFeature still as Base64 text, the same
                    // form in which ConvertFacesData sent it.
                    face.EnrolFaceFeature = new AlraTo.Client.Entities.EnrolFaceFeature(data.FaceFeature);
                }
                face.FaceAlgoVersion = data.FaceAlgoVersion;

                list.Add(face);
            }

            return list;
        }

        /// <summary>
        /// Null input yields an empty list so the service always gets a card array.
        /// </summary>
        private List<UserCardData> ConvertCardDatss(List<Card> cards)
        {
            List<UserCardData> list = new List<UserCardData>();

            if (cards == null)               
            {
                return list;
            }

            foreach (Card card in cards)
            {
                UserCardData data = new UserCardData();

                data.SubID = card.SubID;
                // The entity's SerialNo becomes the wire Card field; the card's UserUID is not
                // sent, since the owning record already carries UserUUID.
                data.Card = card.SerialNo;
                data.Remark = card.Remark;

                list.Add(data);
            }

            return list;
        }

        private List<Card> ConvertToCards(List<UserCardData> cards)
        {
            List<Card> list = new List<Card>();

            if (cards == null)               
            {
                return list;
            }

            foreach (UserCardData data in cards)
            {
                Card card = new Card();

                card.SubID = data.SubID;
                // The reverse mapping fills SerialNo from the wire Card field and leaves the
                // card's UserUID unset.
                card.SerialNo = data.Card;
                card.Remark = data.Remark;

                list.Add(card);
            }

            return list;
        }
        #endregion
    }
}

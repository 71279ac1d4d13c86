/*
 * Wraps native UMXPrevLib user calls behind methods that convert the library's marshalling structs
 * into client entity classes and back. Every native call receives PrevHandle, IPAddress and
 * LockUID from OperatorBase, and every returned status goes to _lockingConnection.HandleException
 * before any output is read. Most public methods call CheckLockState first. The list readers page
 * through a reused 50-slot buffer until the library reports no more data. Card and face data
 * travel in fixed five-slot arrays, so the private converters set the size limits callers must
 * respect.
 */
using System.ServiceModel.Channels;
using AlraTo.Client.Entities;
using System.Text;
using System.Collections.Generic;

namespace AlraTo.Client.CLib_Operators
{
    internal class UserOperator : OperatorBase
    {
        /// <summary>
        /// Hands the connection to OperatorBase.Init; every method below reports native status
        /// codes through _lockingConnection.
        /// </summary>
        public UserOperator(UMXCLockingConnection lockingConnection)
        {
            Init(lockingConnection);
        }

        /// <summary>
        /// Requests pages starting at 1; each call fills userInfoDatas and sets tmpInfo.Count and
        /// tmpInfo.HasMore. The do-while always requests at least one page, even when there are no
        /// users. Example: a first page reporting Count 50 with HasMore true and a second reporting
        /// Count 7 with HasMore false give 57 entries after two calls.
        /// </summary>
        public List<UserInfo> GetUserInfoList()
        {
            CheckLockState();

            List<UserInfo> list = new List<UserInfo>();        

            int page = 1;
            // The same array is reused for every page, so only the first tmpInfo.Count slots
            // belong to the current page; slots beyond that may still hold entries from an earlier
            // page.
            USER_INFO_DATA[] userInfoDatas = new USER_INFO_DATA[50];
            USER_INFO_DATA_INFO tmpInfo = new USER_INFO_DATA_INFO();

            do
            {
                int status = UMXPrevLib.umxc_getUserInfosPageSection(PrevHandle, IPAddress, LockUID, page, userInfoDatas, ref tmpInfo);
                // The status is checked before this page's buffer is read.
                _lockingConnection.HandleException(status);

                // Reading stops at Count rather than at the array length, so stale slots are never
                // converted.
                for (int i=0; i < tmpInfo.Count; i++)
                {
                    list.Add(ConvertUserInfoDataClass(userInfoDatas[i]));
                }

                page++;
            }
            while (tmpInfo.HasMore);

            return list;
        }

        /// <summary>
        /// The library fills the struct through ref, and the result is converted field by field by
        /// ConvertUserInfoDataClass.
        /// </summary>
        public UserInfo GetUserInfoByUUID(string uuid)
        {
            CheckLockState();

            USER_INFO_DATA userInfo = new USER_INFO_DATA();

            int result = UMXPrevLib.umxc_getUserInfoByUUID(PrevHandle, IPAddress, LockUID, uuid, ref userInfo);
            _lockingConnection.HandleException(result);

            return ConvertUserInfoDataClass(userInfo);
        }

        public UserInfo GetUserInfoByCard(string card)
        {
            CheckLockState();

            USER_INFO_DATA userInfo = new USER_INFO_DATA();

            int result = UMXPrevLib.umxc_getUserInfoByCard(PrevHandle, IPAddress, LockUID, card, ref userInfo);
            _lockingConnection.HandleException(result);

            return ConvertUserInfoDataClass(userInfo);
        }

        public void AddUser(User user)
        {
            CheckLockState();

            // The whole User, including subject, faces, info and cards, is flattened into one
            // USER_DATA by ConvertUserDataStruct before the single native call.
            int result = UMXPrevLib.umxc_addUser(PrevHandle, IPAddress, LockUID, ConvertUserDataStruct(user));
            _lockingConnection.HandleException(result);
        }

        public void AddUserInfo(UserInfo userinfo)
        {
            CheckLockState();

            int result = UMXPrevLib.umxc_addUserInfo(PrevHandle, IPAddress, LockUID, ConvertUserInfoDataStruct(userinfo));
            _lockingConnection.HandleException(result);
        }

        /// <summary>
        /// The record to update is identified by the UUID inside userInfo, not by a separate
        /// argument.
        /// </summary>
        public void UpdateUserInfoByUUID(UserInfo userInfo)
        {
            CheckLockState();

            int result = UMXPrevLib.umxc_updateUserInfo(PrevHandle, IPAddress, LockUID, ConvertUserInfoDataStruct(userInfo));
            _lockingConnection.HandleException(result);
        }

        public void DeleteUserInfoByUUID(string uuid)
        {
            CheckLockState();

            int result = UMXPrevLib.umxc_deleteUserInfo(PrevHandle, IPAddress, LockUID, uuid);
            _lockingConnection.HandleException(result);
        }

        public UserAuthPeriod GetUserAuthPeriod(string uuid)
        {
            CheckLockState();

            USER_AUTH_PERIOD_DATA authPeriod = new USER_AUTH_PERIOD_DATA();

            int result = UMXPrevLib.umxc_getUserAuthPeriod(PrevHandle, IPAddress, LockUID, uuid, ref authPeriod);
            _lockingConnection.HandleException(result);

            // The two ConvertUserAuthPeriod overloads are selected by argument type; this one
            // converts from struct to class.
            return ConvertUserAuthPeriod(authPeriod);
        }

        public void SetUserAuthPeriod(UserAuthPeriod data)
        {
            CheckLockState();

            int result = UMXPrevLib.umxc_setUserAuthPeriod(PrevHandle, IPAddress, LockUID, ConvertUserAuthPeriod(data));
            _lockingConnection.HandleException(result);
        }

        public void UpdateUserAuthPeriod(UserAuthPeriod data)
        {
            CheckLockState();

            int result = UMXPrevLib.umxc_updateUserAuthPeriod(PrevHandle, IPAddress, LockUID, ConvertUserAuthPeriod(data));
            _lockingConnection.HandleException(result);
        }

        public void DeleteUserAuthPeriod(string uuid)
        {
            CheckLockState();

            int result = UMXPrevLib.umxc_deleteUserAuthPeriod(PrevHandle, IPAddress, LockUID, uuid);
            _lockingConnection.HandleException(result);
        }

        /// <summary>
        /// Uses the same paging scheme as GetUserInfoList, but USER_DATA_INFO exposes lowercase
        /// count and hasMore fields, and only UUID and name come back per user.
        /// </summary>
        public List<UserSimple> GetAllUsers()
        {
            CheckLockState();

            List<UserSimple> list = new List<UserSimple>();

            int page = 1;
            USER_SIMPLE_DATA[] userSimpleDatas = new USER_SIMPLE_DATA[50];
            USER_DATA_INFO tmpInfo = new USER_DATA_INFO();

            do
            {
                int status = UMXPrevLib.umxc_getUsersPageSection(PrevHandle, IPAddress, LockUID, page, userSimpleDatas, ref tmpInfo);
                _lockingConnection.HandleException(status);

                for (int i = 0; i < tmpInfo.count; i++)
                {
                    list.Add(ConvertUserDataClass(userSimpleDatas[i]));
                }

                page++;
            }
            while (tmpInfo.hasMore);

            return list;
        }

        public List<UserCard> GetUserCards(string uid)
        {
            // Five card slots are preallocated for the library to fill.
            USER_CARDS_DATA data = new USER_CARDS_DATA();
            data.cards = new CARD_INFO_DATA[5];

            int result = UMXPrevLib.umxc_getUserCards(PrevHandle, IPAddress, LockUID, uid, ref data);
            _lockingConnection.HandleException(result);

            // Returns null rather than an empty list when cardCount is 0 or less, so callers must
            // check for null.
            if (data.cardCount > 0)
            {
                List<UserCard> cardList = new List<UserCard>();

                for(int i=0; i< data.cardCount; i++)
                {
                    UserCard card = new UserCard();
                    card.SubID = data.cards[i].subId;
                    card.Card = data.cards[i].cardData;
                    card.Remark = data.cards[i].remark;
                    cardList.Add(card);
                }

                return cardList;
            }

            return null;
        }

        /// <summary>
        /// The cards are sent together in one USER_CARDS_DATA. cardCount is the list length, but
        /// the array always has five slots, so the list must hold at most five cards or the
        /// indexing below throws IndexOutOfRangeException. An empty list sends cardCount 0 with
        /// five default slots.
        /// </summary>
        public void AddUserCards(string uid, List<UserCard> cards)
        {
            USER_CARDS_DATA data = new USER_CARDS_DATA();

            data.userUUID = uid;
            data.cardCount = cards.Count;
            data.cards = new CARD_INFO_DATA[5];

            for (int i=0; i< cards.Count; i++)
            {
                // Each card also carries the owner UUID, in addition to the container's userUUID.
                data.cards[i].userUUID = uid;
                data.cards[i].subId = cards[i].SubID;
                data.cards[i].cardData = cards[i].Card;
                data.cards[i].remark = cards[i].Remark;
            }

            int result = UMXPrevLib.umxc_addUserCards(PrevHandle, IPAddress, LockUID, data);
            _lockingConnection.HandleException(result);
        }

        public void DeleteUserCards(string uid)
        {
            // Removes the user's cards in one call; no sub ID is sent, so no single card is
            // targeted.
            int result = UMXPrevLib.umxc_deleteUserCards(PrevHandle, IPAddress, LockUID, uid);
            _lockingConnection.HandleException(result);
        }

        #region private methods
        /// <summary>
        /// Builds the full enrolment struct. faceCount and cardCount are raised by one for each
        /// entry copied, so they always match the number of filled slots. With null Faces or Cards,
        /// the arrays still hold five default slots and their count is not raised.
        /// </summary>
        private USER_DATA ConvertUserDataStruct(User user)
        {
            USER_DATA point = new USER_DATA();

            point.userUUID = user.UserUID;
            point.subjectData = ConvertToSubjectStruct(user.Subject);

            // Fixed at five slots; a Faces list longer than five throws IndexOutOfRangeException
            // in the loop below.
            point.facesData = new FACE_DATA[5];

            if (user.Faces != null)
            {                
                for (int i = 0; i < user.Faces.Count; i++)
                {
                    point.facesData[i] = ConvertFaceStruct(user.Faces[i]);
                    point.faceCount = point.faceCount + 1;
                }
            }

            // user.UserInfo is dereferenced in ConvertUserInfoDataStruct, so it must be set.
            point.userInfoData = ConvertUserInfoDataStruct(user.UserInfo);

            // Same five-slot limit as faces; more than five cards throws IndexOutOfRangeException.
            point.cardInfoData = new CARD_INFO_DATA[5];

            if (user.Cards != null)
            {                
                for (int i = 0; i < user.Cards.Count; i++)
                {
                    point.cardInfoData[i] = ConvertCardStruct(user.Cards[i]);
                    point.cardCount = point.cardCount + 1;
                }
            }

            return point;
        }

        /// <summary>
        /// Field-by-field copy; ConvertUserInfoDataClass is its exact reverse, so a field added to
        /// one must be added to the other or round trips lose it.
        /// </summary>
        private USER_INFO_DATA ConvertUserInfoDataStruct(UserInfo userInfo)
        {
            USER_INFO_DATA userInfoStruct = new USER_INFO_DATA();

            userInfoStruct._userUUID = userInfo.UUID;
            userInfoStruct._card = userInfo.Card;
            userInfoStruct._pin = userInfo.Pin;
            userInfoStruct._admin = userInfo.Admin;
            userInfoStruct._groupIndex = userInfo.GroupIndex;
            userInfoStruct._byPassCard = userInfo.ByPassCard;
            userInfoStruct._indivisual = userInfo.Indivisual;
            userInfoStruct._threeOutStatus = userInfo.ThreeOutStatus;
            userInfoStruct._threeOutAccessAllowed = userInfo.ThreeOutAccessAllowed;
            userInfoStruct._jobCode = userInfo.JobCode;
            userInfoStruct._timeScheduleCode = userInfo.TimeScheduleCode;
            userInfoStruct._apbStatus = userInfo.APBStatus;
            userInfoStruct._message = userInfo.Message;

            return userInfoStruct;
        }

        private UserInfo ConvertUserInfoDataClass(USER_INFO_DATA userInfo)
        {
            UserInfo userInfoClass = new UserInfo();           

            userInfoClass.UUID = userInfo._userUUID;
            userInfoClass.Card = userInfo._card;
            userInfoClass.Pin = userInfo._pin;
            userInfoClass.Admin = userInfo._admin;
            userInfoClass.GroupIndex = userInfo._groupIndex;
            userInfoClass.ByPassCard = userInfo._byPassCard;
            userInfoClass.Indivisual = userInfo._indivisual;
            userInfoClass.ThreeOutStatus = userInfo._threeOutStatus;
            userInfoClass.ThreeOutAccessAllowed = userInfo._threeOutAccessAllowed;
            userInfoClass.JobCode = userInfo._jobCode;
            userInfoClass.TimeScheduleCode = userInfo._timeScheduleCode;
            userInfoClass.APBStatus = userInfo._apbStatus;
            userInfoClass.Message = userInfo._message;

            return userInfoClass;

        }

        private UserSimple ConvertUserDataClass(USER_SIMPLE_DATA userdata)
        {
            UserSimple newUser = new UserSimple();

            newUser.UserUUID = userdata._userUUID;
            newUser.UserName = userdata._userName;

            return newUser;
        }

        /// <summary>
        /// Struct-to-class direction; the overload below does the reverse with the same four
        /// fields.
        /// </summary>
        private UserAuthPeriod ConvertUserAuthPeriod(USER_AUTH_PERIOD_DATA data)
        {
            UserAuthPeriod newData = new UserAuthPeriod();

            newData.UserUUID = data.userUUID;
            newData.StartDateTime = data.startDT;
            newData.EndDateTime = data.endDT;
            newData.Used = data.used;

            return newData;
        }

        private USER_AUTH_PERIOD_DATA ConvertUserAuthPeriod(UserAuthPeriod data)
        {
            USER_AUTH_PERIOD_DATA newData = new USER_AUTH_PERIOD_DATA();

            newData.userUUID = data.UserUUID;
            newData.startDT = data.StartDateTime;
            newData.endDT = data.EndDateTime;
            newData.used = data.Used;

            return newData;
        }

        /// <summary>
        /// recordVersion is always sent as 0, and the image paths, times and seqUID as empty
        /// strings, so none of them are taken from the Subject.
        /// </summary>
        private SUBJECT_DATA ConvertToSubjectStruct(Subject subject)
        {
            SUBJECT_DATA point = new SUBJECT_DATA();

            point.recordVersion = 0;            
            point.wiegandFacility = (int)subject.WiegandFacility;
            point.wiegandSite = (int)subject.WiegandSite;
            point.wiegandCode = (int)subject.WiegandCode;
            point.wiegandCustom = subject.WiegandCustom;
            point.accessAllowed = subject.AccessAllowed;
            point.userUUID = subject.SubjectUID;
            point.firstName = subject.FirstName;
            point.lastName = subject.LastName;
            point.matchUntil = subject.MatchUntil;
            // Templates go into fixed 4097-byte buffers, and bytes past the copied data stay zero.
            point.leftTemplate = new byte[4097];
            point.rightTemplate = new byte[4097];

            // Raw template bytes are turned into Base64 text, and CALTANORConverter.GetBytes turns
            // that text into the bytes copied below. Example: a 3000-byte template becomes 4000
            // Base64 characters. A null template gives an empty string and leaves its buffer all
            // zero. subject.EnrolTemplate itself must be non-null.
            string convertedLeftEye = subject.EnrolTemplate.LeftEyeTemplate == null ? "" : System.Convert.ToBase64String(subject.EnrolTemplate.LeftEyeTemplate);
            string convertedRightEye = subject.EnrolTemplate.RightEyeTemplate == null ? "" : System.Convert.ToBase64String(subject.EnrolTemplate.RightEyeTemplate);

            if (!string.IsNullOrEmpty(convertedLeftEye))
            {
                byte[] left = CALTANORConverter.GetBytes(convertedLeftEye);
                // BlockCopy copies left.Length bytes with no clamping, so converted data longer
                // than 4097 bytes makes it throw ArgumentException.
                System.Buffer.BlockCopy(left, 0, point.leftTemplate, 0, left.Length);
            }

            if (!string.IsNullOrEmpty(convertedRightEye))
            {
                byte[] right = CALTANORConverter.GetBytes(convertedRightEye);
                System.Buffer.BlockCopy(right, 0, point.rightTemplate, 0, right.Length);
            }

            point.leftImagePath = "";
            point.rightImagePath = "";
            point.insertTime = "";
            point.updateTime = "";
            point.seqUID = "";

            return point;
        }

        /// <summary>
        /// When EnrolFaceFeature or its FaceFeature is null, faceFeature is never assigned and
        /// keeps whatever new FACE_DATA() left in it.
        /// </summary>
        private FACE_DATA ConvertFaceStruct(Face face)
        {
            FACE_DATA point = new FACE_DATA();

            point.userUUID = face.UserID;
            point.subId = face.SubId;
            point.faceEyeWidth = (int)face.FaceEyeWidth;
            point.faceFeatureSize = face.FaceFeatureSize;
            point.faceFrontalScore = face.FaceFrontalScore;
            point.faceLeftEyeX = (int)face.FaceLeftEyeX;
            point.faceRightEyeX = (int)face.FaceRightEyeX;
            point.faceRoll = face.FaceRoll;
            point.faceScore = face.FaceScore;
            point.faceLEDState = face.FaceLEDState;

            if (face.EnrolFaceFeature != null)
            {
                if (face.EnrolFaceFeature.FaceFeature != null)
                {
                    point.faceFeature = new byte[8193];
                    // Copies up to 8193 bytes; shorter features leave the remaining bytes zero.
                    System.Buffer.BlockCopy(face.EnrolFaceFeature.FaceFeature, 0, point.faceFeature, 0, System.Math.Min(face.EnrolFaceFeature.FaceFeature.Length, 8193));
                }
            }

            return point;
        }

        private CARD_INFO_DATA ConvertCardStruct(Card card)
        {
            CARD_INFO_DATA point = new CARD_INFO_DATA();

            // The Card entity's SerialNo is sent as cardData.
            point.subId = card.SubID;
            point.userUUID = card.UserUID;
            point.cardData = card.SerialNo;
            point.remark = card.Remark;

            return point;
        }
        #endregion
    }
}

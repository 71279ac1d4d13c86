/*
 * Gives user-record access on a locking device through a DeviceLockingConnection: listing users
 * page by page, looking users up by uuid or card, adding, updating and deleting them, managing
 * each user's authorization period, and pushing user schedules. Each public method follows the
 * same path: it calls CheckConnection, then calls the connection's Client with the connection's
 * LockUID as the first argument, and converts between the client's data types and the entity types
 * through the private Convert methods. Failures are sorted by exception type and by whether the
 * message text contains a status code such as 404 or 409. Matches become a
 * DeviceInvalidOperationException; any other failure goes to the connection's HandleException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AlraTo.Client.Entities;
using AlraTo.Client.Packets;
using System.ServiceModel;
using AlraTo.Client.Exceptions;

namespace AlraTo.Client.Operators {
    /// <summary>
    /// Keeps no state of its own beyond the connection it is given, so two instances built on one
    /// connection reach the same device client and LockUID.
    /// </summary>
    internal class UserInfoOperations : OperationsBase {

        /// <summary>
        /// Every operation reads Client and LockUID from this connection on each call, so it must
        /// be set before any method runs.
        /// </summary>
        public UserInfoOperations(DeviceLockingConnection emaLockingConnection) {
            this._umxLockingConnection = emaLockingConnection;
        }

        /// <summary>
        /// Collects every user across all pages; the result is never null, and it is empty when the
        /// first page brings back nothing.
        /// </summary>
        public List<UserInfo> GetAllUserInfo() {
            List<UserInfo> resultList = new List<UserInfo>();

            try {

                CheckConnection();

                // Pages are requested starting at 1. For example, if page 1 returns HasMore true
                // and page 2 returns HasMore false, the client is called twice and currentPage
                // ends at 3.
                int currentPage = 1;
                bool hasMore = true;

                while (hasMore) {

                    CommonCollectionResponseData<UserInfoData> responseData = _umxLockingConnection.Client.GetAllUserInfo(_umxLockingConnection.LockUID, currentPage);

                    // A null response or null Items ends the loop even when earlier pages had
                    // data, so whatever has been gathered so far is returned.
                    if (responseData != null && responseData.Items != null) {
                        foreach (UserInfoData item in responseData.Items) {
                            resultList.Add(ConvertUserInfoData(item));
                        }

                        hasMore = responseData.HasMore;
                        currentPage++;
                    } else
                        hasMore = false;

                }
            }
            catch (Exception ex) {
                // If HandleException returns without throwing, the users collected from pages read
                // before the failure are still returned.
                _umxLockingConnection.HandleException(ex);
            }

            return resultList;
        }

        /// <summary>
        /// Returns null when the client answers with no data; a missing uuid reported as a 404 is
        /// raised as DeviceInvalidOperationException instead.
        /// </summary>
        public UserInfo GetUserInfoByUUID(string uuid) {
            UserInfo result = null;

            try {

                CheckConnection();

                UserInfoData responseData = _umxLockingConnection.Client.GetUserInfoByUUID(_umxLockingConnection.LockUID, uuid);

                if (responseData == null)
                    return null;

                result = ConvertUserInfoData(responseData);
            }
            catch (EndpointNotFoundException eNFex) {
                // The status check is a plain substring test on the inner exception's message, so
                // any message containing "404" matches. An exception thrown from this catch block
                // is not caught by the later catch (Exception) of the same try, so it reaches the
                // caller.
                if (eNFex.InnerException.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("UserInfo uuid " + uuid + " does not exist");

                _umxLockingConnection.HandleException(eNFex);
            }
            catch (UsbConditionException uEx) {
                // UsbConditionException carries the status text in its own Message rather than in
                // an inner exception, which is why this check reads uEx.Message directly.
                if (uEx.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("UserInfo uuid " + uuid + " does not exist");

                _umxLockingConnection.HandleException(uEx);
            }
            catch (Exception ex) {
                // Any other failure reaches HandleException; if that returns, result is still null
                // and null is returned.
                _umxLockingConnection.HandleException(ex);
            }

            return result;
        }


        /// <summary>
        /// Same lookup and error mapping as the uuid lookup, keyed by card value, with the card put
        /// in the "does not exist" message.
        /// </summary>
        public UserInfo GetUserInfoByCard(string card) {
            UserInfo result = null;

            try {

                CheckConnection();

                // As in the uuid lookup, a null reply is passed on as null rather than converted.
                UserInfoData responseData = _umxLockingConnection.Client.GetUserInfoByCard(_umxLockingConnection.LockUID, card);

                if (responseData == null)
                    return null;

                result = ConvertUserInfoData(responseData);

            }
            catch (EndpointNotFoundException eNFex) {
                if (eNFex.InnerException.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("UserInfo card " + card + " does not exist");

                _umxLockingConnection.HandleException(eNFex);
            }
            catch (UsbConditionException uEx) {
                if (uEx.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("UserInfo card " + card + " does not exist");

                _umxLockingConnection.HandleException(uEx);
            }
            catch (Exception ex) {
                _umxLockingConnection.HandleException(ex);
            }

            return result;
        }

        /// <summary>
        /// Converts the entity to the client's data shape and sends it. A 409 in a
        /// ProtocolException or UsbConditionException message is reported as the uuid already
        /// existing.
        /// </summary>
        public void AddUserInfo(UserInfo userInfo) {
            try {

                CheckConnection();

                _umxLockingConnection.Client.AddUserInfo(_umxLockingConnection.LockUID, ConvertUserInfo(userInfo));
            }
            catch (ProtocolException pEx) {
                // Only the 409 text is mapped here; a ProtocolException without it, including one
                // carrying 404, falls through to HandleException.
                if (pEx.Message.Contains("409"))
                    throw new DeviceInvalidOperationException("UserInfo uuid " + userInfo.UUID + " already exists");

                _umxLockingConnection.HandleException(pEx);
            }
            catch (UsbConditionException uEx) {
                if (uEx.Message.Contains("409"))
                    throw new DeviceInvalidOperationException("UserInfo uuid " + userInfo.UUID + " already exists");

                _umxLockingConnection.HandleException(uEx);
            }
            catch (Exception ex) {
                _umxLockingConnection.HandleException(ex);
            }
        }

        /// <summary>
        /// Deletes by uuid; only a 404 reported through EndpointNotFoundException or
        /// UsbConditionException is turned into a "does not exist" error.
        /// </summary>
        public void DeleteUserInfoByUUID(string uuid) {
            try {

                CheckConnection();

                _umxLockingConnection.Client.DeleteUserInfoByUUID(_umxLockingConnection.LockUID, uuid);
            }
            catch (EndpointNotFoundException eNFex) {
                if (eNFex.InnerException.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("UserInfo uuid " + uuid + " does not exist");

                _umxLockingConnection.HandleException(eNFex);
            }
            catch (UsbConditionException uEx) {
                if (uEx.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("UserInfo uuid " + uuid + " does not exist");

                _umxLockingConnection.HandleException(uEx);
            }
            catch (Exception ex) {
                _umxLockingConnection.HandleException(ex);
            }
        }

        /// <summary>
        /// The uuid travels twice: once as a separate argument and once inside the converted data,
        /// and both are taken from userInfo.UUID.
        /// </summary>
        public void UpdateUserInfoByUUID(UserInfo userInfo) {
            try {

                CheckConnection();

                _umxLockingConnection.Client.UpdateUserInfoByUUID(_umxLockingConnection.LockUID, userInfo.UUID, ConvertUserInfo(userInfo));
            }
            catch (ProtocolException pEx) {
                // 404 is checked in three exception types here, ProtocolException,
                // EndpointNotFoundException and UsbConditionException, and each is mapped to the
                // same message.
                if (pEx.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("UserInfo uuid " + userInfo.UUID + " does not exist");

                _umxLockingConnection.HandleException(pEx);
            }
            catch (EndpointNotFoundException enfEx) {
                if (enfEx.InnerException.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("UserInfo uuid " + userInfo.UUID + " does not exist");

                _umxLockingConnection.HandleException(enfEx);
            }
            catch (UsbConditionException uEx) {
                if (uEx.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("UserInfo uuid " + userInfo.UUID + " does not exist");

                _umxLockingConnection.HandleException(uEx);
            }
            catch (Exception ex) {
                _umxLockingConnection.HandleException(ex);
            }
        }


        /// <summary>
        /// Sends a prepared schedule batch unchanged; the list overload below builds this batch
        /// from UserSchedule entities.
        /// </summary>
        public void UpdateUserSchedule(UserScheduleDataEx userInfo) {
            try {

                CheckConnection();

                _umxLockingConnection.Client.UpdateUserSchedule(_umxLockingConnection.LockUID, userInfo);
            }
            catch (ProtocolException pEx) {
                if (pEx.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("UserInfo uuid uuid does not exist");

                _umxLockingConnection.HandleException(pEx);
            }
            catch (EndpointNotFoundException enfEx) {
                if (enfEx.InnerException.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("UserInfo uuid uuid does not exist");

                _umxLockingConnection.HandleException(enfEx);
            }
            catch (UsbConditionException uEx) {
                if (uEx.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("UserInfo uuid uuid does not exist");

                _umxLockingConnection.HandleException(uEx);
            }
            catch (Exception ex) {
                _umxLockingConnection.HandleException(ex);
            }
        }

        /// <summary>
        /// Returns null when the client gives no data; otherwise it returns the converted period
        /// straight from inside the try.
        /// </summary>
        public UserAuthPeriod GetUserAuthPeriod(string uuid) {
            UserAuthPeriod result = null;

            try {

                CheckConnection();

                AuthPeriodData responseData = _umxLockingConnection.Client.GetUserAuthPeriod(_umxLockingConnection.LockUID, uuid);

                if (responseData == null)
                    return null;

                // Because this return happens inside the try, result is only returned after an
                // exception that HandleException absorbs, and in that case it is null.
                return ConvertUserAuthPeriodData(responseData);
  
            }
            catch (ProtocolException pEx) {
                if (pEx.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("UserInfo uuid " + uuid + " does not exist");

                _umxLockingConnection.HandleException(pEx);
            }
            catch (EndpointNotFoundException enfEx) {
                if (enfEx.InnerException.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("UserAuthPeriod uuid " + uuid + " does not exist");

                _umxLockingConnection.HandleException(enfEx);
            }
            catch (UsbConditionException uEx) {
                if (uEx.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("UserAuthPeriod uuid " + uuid + " does not exist");

                _umxLockingConnection.HandleException(uEx);
            }
            catch (Exception ex) {
                _umxLockingConnection.HandleException(ex);
            }

            return result;
        }


        /// <summary>
        /// from and to are passed through as strings without parsing, so their format is whatever
        /// the device client accepts; used is copied as is.
        /// </summary>
        public void SetUserAuthPeriod(string uuid, string from, string to, int used) {
            try {

                CheckConnection();

                // A fresh AuthPeriodData is filled with the uuid, the two bounds and the use count
                // before sending.
                AuthPeriodData infoData = new AuthPeriodData();
                infoData.UserUUID = uuid;
                infoData.StartDateTime = from;
                infoData.EndDateTime = to;
                infoData.Used = used;
                _umxLockingConnection.Client.SetUserAuthPeriod(_umxLockingConnection.LockUID, infoData);
            }
            catch (ProtocolException pEx) {
                if (pEx.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("UserAuthPeriod uuid " + uuid + " does not exist");

                // 404 and 409 are told apart by substring, and 404 is tested first, so a message
                // containing both is reported as "does not exist".
                if (pEx.Message.Contains("409"))
                    throw new DeviceInvalidOperationException("UserAuthPeriod uuid " + uuid + " already exists");

                _umxLockingConnection.HandleException(pEx);
            }
            catch (EndpointNotFoundException enfEx) {
                if (enfEx.InnerException.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("UserAuthPeriod uuid " + uuid + " does not exist");

                _umxLockingConnection.HandleException(enfEx);
            }
            catch (UsbConditionException uEx) {
                if (uEx.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("UserAuthPeriod uuid " + uuid + " does not exist");

                if (uEx.Message.Contains("409"))
                    throw new DeviceInvalidOperationException("UserAuthPeriod uuid " + uuid + " already exists");

                _umxLockingConnection.HandleException(uEx);
            }
            catch (Exception ex) {
                _umxLockingConnection.HandleException(ex);
            }
        }

        /// <summary>
        /// Builds the same AuthPeriodData as SetUserAuthPeriod but sends it through the client's
        /// update call.
        /// </summary>
        public void UpdateUserAuthPeriod(string uuid, string from, string to, int used) {
            try {

                CheckConnection();

                AuthPeriodData infoData = new AuthPeriodData();
                infoData.UserUUID = uuid;
                infoData.StartDateTime = from;
                infoData.EndDateTime = to;
                infoData.Used = used;

                _umxLockingConnection.Client.UpdateUserAuthPeriod(_umxLockingConnection.LockUID, infoData);
            }
            catch (ProtocolException pEx) {
                // For this call a 400 in the message is reported with the same "does not exist"
                // text as a 404.
                if (pEx.Message.Contains("400"))
                    throw new DeviceInvalidOperationException("UserAuthPeriod uuid " + uuid + " does not exist");

                if (pEx.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("UserAuthPeriod uuid " + uuid + " does not exist");

                _umxLockingConnection.HandleException(pEx);
            }
            catch (EndpointNotFoundException enfEx) {
                if (enfEx.InnerException.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("UserAuthPeriod uuid " + uuid + " does not exist not exist");

                _umxLockingConnection.HandleException(enfEx);
            }
            catch (UsbConditionException uEx) {
                if (uEx.Message.Contains("400"))
                    throw new DeviceInvalidOperationException("UserAuthPeriod uuid " + uuid + " does not exist");

                if (uEx.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("UserAuthPeriod uuid " + uuid + " does not exist");

                _umxLockingConnection.HandleException(uEx);
            }
            catch (Exception ex) {
                _umxLockingConnection.HandleException(ex);
            }
        }

        /// <summary>
        /// Removes the user's authorization period by uuid, with 404 handling matching
        /// DeleteUserInfoByUUID.
        /// </summary>
        public void DeleteUserAuthPeriod(string uuid) {
            try {

                CheckConnection();
                _umxLockingConnection.Client.DeleteUserAuthPeriod(_umxLockingConnection.LockUID, uuid);
            }
            catch (EndpointNotFoundException eNFex) {
                if (eNFex.InnerException.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("UserAuthPeriod id " + uuid + " does not exist");

                _umxLockingConnection.HandleException(eNFex);
            }
            catch (UsbConditionException uEx) {
                if (uEx.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("UserAuthPeriod id " + uuid + " does not exist");

                _umxLockingConnection.HandleException(uEx);
            }
            catch (Exception ex) {
                _umxLockingConnection.HandleException(ex);
            }
        }

        /// <summary>
        /// Wraps the list into one UserScheduleDataEx and sends it in a single call. A null list
        /// throws at Count, is caught by the general catch and goes to HandleException.
        /// </summary>
        public void UpdateUserSchedule(List<UserSchedule> userScheduleData) {
            try {

                CheckConnection();


                UserScheduleDataEx infoData = new UserScheduleDataEx();
                // ItemSize and the array length both come from the list count. For example, 3
                // schedules give ItemSize 3 and users[0..2]; an empty list still sends a batch
                // with ItemSize 0 and an empty array.
                infoData.ItemSize = userScheduleData.Count;
                infoData.users = new UserScheduleData[infoData.ItemSize];
                for (int i = 0; i < infoData.ItemSize; i++)
                {
                    // Each entry copies UserID into UserUUID along with the Schedule value,
                    // keeping the list's order.
                    infoData.users[i] = new UserScheduleData
                        {
                            UserUUID = userScheduleData[i].UserID,
                            Schedule = userScheduleData[i].Schedule
                        };
                }

                _umxLockingConnection.Client.UpdateUserSchedule(_umxLockingConnection.LockUID, infoData);
            }
            catch (ProtocolException pEx) {
                if (pEx.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("UserInfo schedule  does not exist");

                _umxLockingConnection.HandleException(pEx);
            }
            catch (EndpointNotFoundException enfEx) {
                if (enfEx.InnerException.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("UserInfo schedule  does not exist");

                _umxLockingConnection.HandleException(enfEx);
            }
            catch (UsbConditionException uEx) {
                if (uEx.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("UserInfo schedule  does not exist");

                _umxLockingConnection.HandleException(uEx);
            }
            catch (Exception ex) {
                _umxLockingConnection.HandleException(ex);
            }
        }

        /// <summary>
        /// Copies the entity field by field into the client's data type. UUID becomes UserUUID;
        /// every other field keeps its name. A field added to either type must be added here and in
        /// ConvertUserInfoData, or it will be dropped in one direction.
        /// </summary>
        private UserInfoData ConvertUserInfo(UserInfo userInfo) {

            return new UserInfoData {
                UserUUID = userInfo.UUID,
                Pin = userInfo.Pin,
                Card = userInfo.Card,
                Admin = userInfo.Admin,
                GroupIndex = userInfo.GroupIndex,
                ByPassCard = userInfo.ByPassCard,
                Indivisual = userInfo.Indivisual,
                ThreeOutStatus = userInfo.ThreeOutStatus,
                ThreeOutAccessAllowed = userInfo.ThreeOutAccessAllowed,
                JobCode = userInfo.JobCode,
                TimeScheduleCode = userInfo.TimeScheduleCode,
                APBStatus = userInfo.APBStatus,
                Message = userInfo.Message,
            };
        }

        /// <summary>
        /// Mirror of ConvertUserInfo: it copies the same fields from the client's data back to the
        /// entity, mapping UserUUID to UUID.
        /// </summary>
        private UserInfo ConvertUserInfoData(UserInfoData userInfoData) {
            return new UserInfo() {
                UUID = userInfoData.UserUUID,
                Pin = userInfoData.Pin,
                Card = userInfoData.Card,
                Admin = userInfoData.Admin,
                GroupIndex = userInfoData.GroupIndex,
                ByPassCard = userInfoData.ByPassCard,
                Indivisual = userInfoData.Indivisual,
                ThreeOutStatus = userInfoData.ThreeOutStatus,
                ThreeOutAccessAllowed = userInfoData.ThreeOutAccessAllowed,
                JobCode = userInfoData.JobCode,
                TimeScheduleCode = userInfoData.TimeScheduleCode,
                APBStatus = userInfoData.APBStatus,
                Message = userInfoData.Message
            };
        }

        /// <summary>
        /// Copies the four authorization period fields from client data to entity unchanged; the
        /// date bounds stay strings.
        /// </summary>
        private UserAuthPeriod ConvertUserAuthPeriodData(AuthPeriodData infoData) {
            return new UserAuthPeriod() {
                UserUUID = infoData.UserUUID,
                StartDateTime = infoData.StartDateTime,
                EndDateTime = infoData.EndDateTime,
                Used = infoData.Used
            };
        }
    }
}

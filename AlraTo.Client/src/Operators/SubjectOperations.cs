/*
 * Reads, counts, adds, updates and deletes subject (user) records on a lock through the shared
 * DeviceLockingConnection, and converts between Subject entities and SubjectData packets. Each
 * method calls CheckConnection first and sends the connection's LockUID with each request. List
 * reads page from 1 until HasMore is false or a response has no items. A 404 or 409 from the HTTP
 * or USB path becomes a DeviceInvalidOperationException with a message about the subject; other
 * failures go to HandleException. Iris templates travel as base64 strings and become byte arrays
 * inside EnrolTemplate.
 */
using System;
using System.Collections.Generic;
using AlraTo.Client.Entities;
using AlraTo.Client.Packets;
using AlraTo.Client.Exceptions;
using System.ServiceModel;

namespace AlraTo.Client.Operators
{
    internal class SubjectOperations : OperationsBase
    {
        public SubjectOperations(DeviceLockingConnection emaLockingConnection)
        {
            _umxLockingConnection = emaLockingConnection;
        }

        #region "common function"
        /// <summary>
        /// Returns the record version reported by the service, or -1 if HandleException returns
        /// after a failure.
        /// </summary>
        public int GetRecordVersion()
        {
            try
            {
                CheckConnection();
                SubjectRecordVersionData recordVersion = _umxLockingConnection.Client.GetSubjectRecordVersion(_umxLockingConnection.LockUID);
                return recordVersion.RecordVersion;
            }
            catch (Exception exception)
            {
                _umxLockingConnection.HandleException(exception);
            }
            return -1;
        }
        #endregion

        #region Subject operations

        /// <summary>
        /// Pages through the short user list, 1000 users per request. For example, 2500 users take
        /// three requests if the service sets HasMore to true, true, false.
        /// </summary>
        public List<UserSimple> GetAllUserList()
        {
            List<UserSimple> users = new List<UserSimple>();
            try
            {
                CheckConnection();
                int page = 1;
                int pageSize = 1000;

                bool isRunning = true;
                while(isRunning)
                {
                    CommonCollectionResponseData<UserSimpleData> userSimpleDatas = _umxLockingConnection.Client.GetUserList(_umxLockingConnection.LockUID, page, pageSize);
                    if (userSimpleDatas != null && userSimpleDatas.Items != null)
                    {
                        foreach (UserSimpleData userSimpleData in userSimpleDatas.Items)
                        {
                            users.Add(ConvertUserSimpleData(userSimpleData));
                        }
                        isRunning = userSimpleDatas.HasMore;
                        page++;
                    }
                    else
                    {
                        isRunning = false;
                    }
                }
            }
            catch (Exception exception)
            {
                _umxLockingConnection.HandleException(exception);
            }
            return users;
        }

        /// <summary>
        /// Pages through full subject records with the service's default page size. Each record's
        /// templates are decoded while it is converted.
        /// </summary>
        public List<Subject> GetSubjects()
        {
            List<Subject> subjects = new List<Subject>();
            try
            {
                CheckConnection();
                int page = 1;

                bool isRunning = true;
                while(isRunning)
                {
                    CommonCollectionResponseData<SubjectData> subjectDatas = _umxLockingConnection.Client.GetSubjects(_umxLockingConnection.LockUID, page);
                    if (subjectDatas != null && subjectDatas.Items != null)
                    {
                        foreach (SubjectData subjectData in subjectDatas.Items)
                        {
                            subjects.Add(ConvertSubjectData(subjectData));
                        }
                        isRunning = subjectDatas.HasMore;
                        page++;
                    }
                    else
                    {
                        isRunning = false;
                    }
                }
            }
            catch (Exception exception)
            {
                _umxLockingConnection.HandleException(exception);
            }
            return subjects;
        }

        /// <summary>
        /// A null packet from the service gives null at once, without conversion. A 404 on either
        /// path is reported instead as a DeviceInvalidOperationException naming the subject.
        /// </summary>
        public Subject GetSubject(string userUID)
        {
            Subject subject = null;
            try
            {
                CheckConnection();
                SubjectData subjectData = _umxLockingConnection.Client.GetSubject(_umxLockingConnection.LockUID, userUID);
                if (subjectData == null) return null;
                subject = ConvertSubjectData(subjectData);
            }
            catch (EndpointNotFoundException e)
            {
                if (e.InnerException.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Subject " + userUID + " does not exist");
                }
                else
                {
                    _umxLockingConnection.HandleException(e);
                }
            }
            catch (UsbConditionException e)
            {
                if (e.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Subject " + userUID + " does not exist");
                }
                else
                {
                    _umxLockingConnection.HandleException(e);
                }
            }
            catch (Exception exception)
            {
                _umxLockingConnection.HandleException(exception);
            }
            return subject;
        }

        /// <summary>
        /// Returns the service's subject count, or -1 if HandleException returns after a failure.
        /// </summary>
        public int GetSubjectCount()
        {
            try
            {
                CheckConnection();
                UserCountData count = _umxLockingConnection.Client.GetSubjectCount(_umxLockingConnection.LockUID);
                return count.Count;
            }
            catch (Exception exception)
            {
                _umxLockingConnection.HandleException(exception);
            }
            return -1;
        }

        /// <summary>
        /// Sends one vacuum request for the subject store.
        /// </summary>
        public void VacuumService()
        {
            try
            {
                CheckConnection();
                _umxLockingConnection.Client.VacuumService(_umxLockingConnection.LockUID);
            }
            catch (Exception exception)
            {
                _umxLockingConnection.HandleException(exception);
            }
        }

        /// <summary>
        /// Sends the converted subject, including its templates, and returns the UUID that the
        /// service reports as a duplicate. The empty string is returned only when HandleException
        /// returns after a failure.
        /// </summary>
        public string IsExistTemplate(Subject subject)
        {
            try
            {
                CheckConnection();
                SubjectData subjectData = ConvertSubject(subject);
                
                DupUUIDResponseData duplicatedUUID = _umxLockingConnection.Client.IsExistIrisTemplate(_umxLockingConnection.LockUID, subjectData);
                return duplicatedUUID.duplicateUUID;
            }
            catch (Exception exception)
            {
                _umxLockingConnection.HandleException(exception);
            }
            return "";
        }
        /// <summary>
        /// Adds the subject. A 409 on the HTTP path arrives as a ProtocolException, and a 409 on
        /// the USB path in the UsbConditionException message; both become an "already exists"
        /// error.
        /// </summary>
        public void AddSubject(Subject subject)
        {
            try
            {
                CheckConnection();
                SubjectData subjectData = ConvertSubject(subject);

                _umxLockingConnection.Client.AddSubject(_umxLockingConnection.LockUID, subjectData);
            }
            catch (ProtocolException e)
            {
                if (e.Message.Contains("409"))
                {
                    throw new DeviceInvalidOperationException("Subject " + subject.SubjectUID + " already exists");
                }
                else
                {
                    _umxLockingConnection.HandleException(e);
                }
            }
            catch(UsbConditionException e)
            {
                if (e.Message.Contains("409"))
                {
                    throw new DeviceInvalidOperationException("Subject " + subject.SubjectUID + " already exists");
                }
                else
                {
                    _umxLockingConnection.HandleException(e);
                }
            }
            catch (Exception exception)
            {
                _umxLockingConnection.HandleException(exception);
            }
        }

        /// <summary>
        /// Deletes by the subject UID string. A 404 on either path becomes a "does not exist"
        /// error.
        /// </summary>
        public void DeleteSubject(string subjectUID)
        {
            try
            {
                CheckConnection();
                _umxLockingConnection.Client.DeleteSubject(_umxLockingConnection.LockUID, subjectUID);
            }
            catch (EndpointNotFoundException e)
            {
                if (e.InnerException.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Subject " + subjectUID + " does not exist");
                }
                else
                {
                    _umxLockingConnection.HandleException(e);
                }
            }
            catch(UsbConditionException e)
            {
                if (e.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Subject " + subjectUID + " does not exist");
                }
                else
                {
                    _umxLockingConnection.HandleException(e);
                }
            }
            catch (Exception exception)
            {
                _umxLockingConnection.HandleException(exception);
            }
        }

        /// <summary>
        /// The subject's UID is sent both in the call and inside the packet. A 404 is checked in
        /// three exception types, because it may arrive as a ProtocolException, an
        /// EndpointNotFoundException whose inner message holds the code, or a
        /// UsbConditionException.
        /// </summary>
        public void UpdateSubject(Subject subject)
        {
            try
            {
                CheckConnection();
                SubjectData subjectData = ConvertSubject(subject);
                _umxLockingConnection.Client.UpdateSubject(_umxLockingConnection.LockUID, subject.SubjectUID, subjectData);
            }
            catch (ProtocolException e)
            {
                if (e.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Subject " + subject.SubjectUID + " does not exist");
                }
                else
                {
                    _umxLockingConnection.HandleException(e);
                }
            }
            catch (EndpointNotFoundException e)
            {
                if (e.InnerException.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Subject " + subject.SubjectUID + " does not exist");
                }
                else
                {
                    _umxLockingConnection.HandleException(e);
                }
            }
            catch (UsbConditionException e)
            {
                if (e.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Subject " + subject.SubjectUID + " does not exist");
                }
                else
                {
                    _umxLockingConnection.HandleException(e);
                }
            }
            catch (Exception exception)
            {
                _umxLockingConnection.HandleException(exception);
            }
        }

        #endregion

        /// <summary>
        /// Builds the packet sent for add, update and duplicate check.
        /// </summary>
        private SubjectData ConvertSubject(Subject subject)
        {
            SubjectData subjectData = new SubjectData();
            subjectData.UserUUID = subject.SubjectUID;
            // RecordVersion is always sent as 0, whatever the subject holds.
            subjectData.RecordVersion = 0;
            subjectData.FirstName = subject.FirstName;
            subjectData.LastName = subject.LastName;
            subjectData.WiegandFacility = subject.WiegandFacility;
            subjectData.WiegandSite = subject.WiegandSite;
            subjectData.WiegandCode = subject.WiegandCode;
            subjectData.WiegandCustom = subject.WiegandCustom;
            // With no EnrolTemplate, the two template fields keep their default values in the
            // packet.
            if (subject.EnrolTemplate != null)
            {
                subjectData.LeftEyeTemplate = subject.EnrolTemplate.LeftEyeTemplateAsBase64;
                subjectData.RightEyeTemplate = subject.EnrolTemplate.RightEyeTemplateAsBase64;
            }
            subjectData.MatchUntil = subject.MatchUntil;
            subjectData.AccessAllowed = subject.AccessAllowed;
            return subjectData;
        }

        private UserSimple ConvertUserSimpleData(UserSimpleData userSimpleData)
        {
            UserSimple userSimple = new UserSimple();
            userSimple.UserUUID = userSimpleData.UserUUID;
            userSimple.UserName = userSimpleData.UserName;
            return userSimple;
        }

        /// <summary>
        /// Always creates an EnrolTemplate, even when the packet has neither template. In that case
        /// it holds two null arrays.
        /// </summary>
        private Subject ConvertSubjectData(SubjectData subjectData)
        {
            Subject subject = new Subject();
            subject.SubjectUID = subjectData.UserUUID;
            subject.FirstName = subjectData.FirstName;
            subject.LastName = subjectData.LastName;
            subject.WiegandFacility = subjectData.WiegandFacility;
            subject.WiegandSite = subjectData.WiegandSite;
            subject.WiegandCode = subjectData.WiegandCode;
            subject.WiegandCustom = subjectData.WiegandCustom;
            subject.EnrolTemplate = CreateEnrolTemplate(subjectData.LeftEyeTemplate, subjectData.RightEyeTemplate);
            subject.AccessAllowed = subjectData.AccessAllowed;
            subject.MatchUntil = subjectData.MatchUntil;
            return subject;
        }

        /// <summary>
        /// A null or empty string gives a null array for that eye. A string that is not valid
        /// base64 makes Convert.FromBase64String throw FormatException, which ends the calling read
        /// in its catch.
        /// </summary>
        private EnrolTemplate CreateEnrolTemplate(string leftEyeTemplateAsBase64, string rightEyeTemplateAsBase64)
        {
            byte[] leftEyeTemplate = null;
            if (leftEyeTemplateAsBase64 != null && leftEyeTemplateAsBase64.Length > 0)
            {
                leftEyeTemplate = Convert.FromBase64String(leftEyeTemplateAsBase64);
            }
            byte[] rightEyeTemplate = null;
            if (rightEyeTemplateAsBase64 != null && rightEyeTemplateAsBase64.Length > 0)
            {
                rightEyeTemplate = Convert.FromBase64String(rightEyeTemplateAsBase64);
            }

            return new EnrolTemplate(leftEyeTemplate, rightEyeTemplate);
        }
    }
}

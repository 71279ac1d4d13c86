/*
 * Wraps native library calls that read and change subject records on a device, and converts
 * between Subject objects and SUBJECT_DATA structures. Every public method first calls
 * CheckLockState, then makes one native call with PrevHandle, IPAddress and LockUID, and passes
 * the return code to the locking connection's HandleException. GetSubjectCount and GetSubject turn
 * a 404 code into -1 or null before HandleException sees it. Eye templates travel to the device as
 * base64 text in fixed 4097-byte buffers and are decoded back into raw bytes on the way in.
 * GetAllSubjects gathers every record by reading numbered pages into a reused 50-entry buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AlraTo.Client.Entities;

namespace AlraTo.Client.CLib_Operators
{
    /// <summary>
    /// Class: SubjectOperator.
    /// Provides the facility to call user management of CLib.
    /// </summary>
    internal class SubjectOperator : OperatorBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lockingConnection"></param>
        public SubjectOperator(UMXCLockingConnection lockingConnection)
        {
            Init(lockingConnection);
        }

        /// <summary>
        /// Returns only the revision of the User DB.
        /// DB-related command. This is set before the user data is updated.
        /// </summary>
        /// <returns>DB revision.</returns>
        public int GetRecordVersion()
        {
            CheckLockState();
            int revNumber = 0;
            // revNumber is written by the native call through ref; it is returned only once
            // HandleException has seen the return code and returned normally.
            int ret = UMXPrevLib.umxc_getSubjectRecordVersion(this.PrevHandle, this.IPAddress, this.LockUID, ref revNumber);

            _lockingConnection.HandleException(ret);

            return revNumber;
        }

        /// <summary>
        /// DB-related command. It sets it to recover the DB version when a DB is being modified due to a power failure during a DB update.
        /// </summary>
        public void VacuumService()
        {
            CheckLockState();
            int ret = UMXPrevLib.umxc_setVacuumService(this.PrevHandle, this.IPAddress, this.LockUID);
            _lockingConnection.HandleException(ret);
        }

        /// <summary>
        /// Returns the subject count.
        /// </summary>
        /// <returns>Return the subject count.</returns>
        public int GetSubjectCount()
        {
            CheckLockState();
            // Starts at -1, and a 404 code also gives -1, so callers get -1 instead of an
            // exception when there is no count.
            int userCount = -1;
            int ret = UMXPrevLib.umxc_getSubjectCount(this.PrevHandle, this.IPAddress, this.LockUID, ref userCount);
            if (ret == 404)
            {
                return -1;
            }

            _lockingConnection.HandleException(ret);
            return userCount;
        }

        /// <summary>
        /// Returns a subject with its UUID.
        /// </summary>
        /// <param name="subjectUID">The UUID of a subject.</param>
        /// <returns>Subject.</returns>
        public Subject GetSubject(string subjectUID)
        {
            CheckLockState();

            SUBJECT_DATA subjectStruct = new SUBJECT_DATA();
            int ret = UMXPrevLib.umxc_getSubject(this.PrevHandle, this.IPAddress, this.LockUID, subjectUID, ref subjectStruct);
            // A 404 code means no subject has this UUID and gives null without reaching
            // HandleException.
            if (ret == 404)
            {
                return null;
            }

            _lockingConnection.HandleException(ret);

            return ConvertToSubjectClass(subjectStruct);
        }

        /// <summary>
        /// Obtain all subjects.
        /// </summary>
        /// <returns>Subject list.</returns>
        public List<Subject> GetAllSubjects()
        {
            CheckLockState();

            List<Subject> subjectList = new List<Subject>();
            // The same 50-entry buffer is reused for every page; only the first count entries are
            // read each time.
            SUBJECT_DATA[] subjectStructList = new SUBJECT_DATA[50];
            SUBJECT_DATA_INFO subjectInfoStruct = new SUBJECT_DATA_INFO();

            // Page numbers start at 1.
            int settingPage = 1;

            // The loop runs at least once and goes on while HasMore is set; pages reporting counts
            // 50, 50 and 20 with HasMore true, true, false yield a list of 120 subjects.
            do
            {
                int ret = UMXPrevLib.umxc_getSubjectsPageSection(
                    this.PrevHandle,
                    this.IPAddress,
                    this.LockUID,
                    settingPage,
                    subjectStructList,
                    ref subjectInfoStruct);

                _lockingConnection.HandleException(ret);

                // Entries are converted at once, because the next page overwrites the shared
                // buffer.
                for (int i = 0; i < subjectInfoStruct.count; i++)
                {
                    subjectList.Add(ConvertToSubjectClass(subjectStructList[i]));
                }

                settingPage++;

            } while (subjectInfoStruct.HasMore);

            return subjectList;
        }

        /// <summary>
        /// Add a subject.
        /// </summary>
        /// <param name="subject">The subject to add.</param>
        public void AddSubject(Subject subject)
        {
            CheckLockState();

            SUBJECT_DATA subjectStruct = ConvertToSubjectStruct(subject);

            int ret = UMXPrevLib.umxc_addSubject(this.PrevHandle, this.IPAddress, this.LockUID, subjectStruct);
            _lockingConnection.HandleException(ret);
        }

        /// <summary>
        /// Delete a subject.
        /// </summary>
        /// <param name="subjectUID">The UUID of a subject to delete.</param>
        public void DeleteSubject(string subjectUID)
        {
            CheckLockState();

            int ret = UMXPrevLib.umxc_deleteSubject(this.PrevHandle, this.IPAddress, this.LockUID, subjectUID);
            _lockingConnection.HandleException(ret);
        }

        /// <summary>
        /// Update a subject.
        /// </summary>
        /// <param name="subject"></param>
        public void UpdateSubject(Subject subject)
        {
            CheckLockState();

            int result = UMXPrevLib.umxc_updateSubject(this.PrevHandle, this.IPAddress, this.LockUID, ConvertToSubjectStruct(subject));
            _lockingConnection.HandleException(result);
        }

        /// <summary>
        /// Sends the subject's converted templates to umxc_isExistIrisTemplate and returns whatever
        /// UUID string the native call writes into dupData; the struct starts as default.
        /// </summary>
        public string CheckSubject(Subject subject)
        {
            CheckLockState();

            DUPLICATE_UUID_DATA dupData = new DUPLICATE_UUID_DATA();

            // Convert from Subject to SUBJECT_DATA
            SUBJECT_DATA subjectStruct = ConvertToSubjectStruct(subject);

            int result = UMXPrevLib.umxc_isExistIrisTemplate(this.PrevHandle, this.IPAddress, this.LockUID, subjectStruct, ref dupData);
            _lockingConnection.HandleException(result);

            return dupData._dupUUID;
        }

        /// <summary>
        /// Converts a subject class to a subject structure.
        /// </summary>
        /// <param name="subject">Subject.</param>
        /// <returns>Subject structure.</returns>
        private SUBJECT_DATA ConvertToSubjectStruct(Subject subject)
        {
            SUBJECT_DATA subjectStruct = new SUBJECT_DATA();
            // recordVersion is always sent as 0, whatever the subject held.
            subjectStruct.recordVersion = 0;
            subjectStruct.wiegandFacility = subject.WiegandFacility;
            subjectStruct.wiegandSite = subject.WiegandSite;
            subjectStruct.wiegandCode = subject.WiegandCode;
            subjectStruct.wiegandCustom = subject.WiegandCustom;
            subjectStruct.accessAllowed = subject.AccessAllowed;
            subjectStruct.userUUID = subject.SubjectUID;
            subjectStruct.firstName = subject.FirstName;
            subjectStruct.lastName = subject.LastName;
            subjectStruct.matchUntil = subject.MatchUntil;

            // Both template buffers are zero-filled on allocation, so bytes past the copied text
            // stay zero; an encoded template longer than 4097 bytes makes BlockCopy throw
            // ArgumentException. Base64 of 3072 raw bytes is 4096 characters, which fits with one
            // zero byte to spare.
            subjectStruct.leftTemplate = new byte[4097];
            subjectStruct.rightTemplate = new byte[4097];

            // Raw template bytes are base64-encoded first, so the struct carries text. A null
            // template gives null and an empty one gives "", and both leave their buffer all zero.
            string left_eye_template_base64 = subject.EnrolTemplate.LeftEyeTemplate == null ? null : Convert.ToBase64String(subject.EnrolTemplate.LeftEyeTemplate);
            string right_eye_template_base64 = subject.EnrolTemplate.RightEyeTemplate == null ? null : Convert.ToBase64String(subject.EnrolTemplate.RightEyeTemplate);

            if (!string.IsNullOrEmpty(left_eye_template_base64))
            {
                byte[] left_eye_template = CALTANORConverter.GetBytes(left_eye_template_base64);
                Buffer.BlockCopy(left_eye_template, 0, subjectStruct.leftTemplate, 0, left_eye_template.Length);
            }

            if (!string.IsNullOrEmpty(right_eye_template_base64))
            {
                byte[] right_eye_template = CALTANORConverter.GetBytes(right_eye_template_base64);
                Buffer.BlockCopy(right_eye_template, 0, subjectStruct.rightTemplate, 0, right_eye_template.Length);
            }

            // Path, time and sequence fields are sent as empty strings rather than null.
            subjectStruct.leftImagePath = "";
            subjectStruct.rightImagePath = "";
            subjectStruct.insertTime = "";
            subjectStruct.updateTime = "";
            subjectStruct.seqUID = "";

            return subjectStruct;
        }

        /// <summary>
        /// Converts a subject structure to a subject class.
        /// </summary>
        /// <param name="subject">Subject structure.</param>
        /// <returns>Subject class.</returns>
        private Subject ConvertToSubjectClass(SUBJECT_DATA subject)
        {
            // Copies the scalar fields back and turns each template buffer into a string with
            // CALTANORConverter.GetString before CreateEnrolTemplate decodes it from base64;
            // recordVersion, the image paths, the times and seqUID are not carried over.
            return new Subject
            {
                WiegandFacility = subject.wiegandFacility,
                WiegandSite = subject.wiegandSite,
                WiegandCode = subject.wiegandCode,
                WiegandCustom = subject.wiegandCustom,
                AccessAllowed = subject.accessAllowed,
                SubjectUID = subject.userUUID,
                FirstName = subject.firstName,
                LastName = subject.lastName,
                MatchUntil = subject.matchUntil,
                EnrolTemplate = CreateEnrolTemplate(CALTANORConverter.GetString(subject.leftTemplate), CALTANORConverter.GetString(subject.rightTemplate))
            };
        }

        /// <summary>
        /// A null or empty string becomes a null template; any other string is decoded by
        /// Convert.FromBase64String, which throws FormatException if the text is not valid base64.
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

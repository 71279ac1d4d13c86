/*
 * Builds a lookup key from group ids and merges single biometric records from serialized templates
 * into one growing NTemplate. GetUserGroupHash sorts the caller's list in place and joins the ids,
 * so any order of the same ids gives the same key. Each Copy method works the same way. It creates
 * the target template and its finger, iris or face container when they are missing, parses the
 * bytes into a temporary template, and appends that template's first record. The target is passed
 * by ref so that a null caller variable receives the new template.
 */
using Neurotec.Biometrics;
using NCheck.Core.LoggerUtil;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace BiometricSupport.util
{
    public static class MatchingHelper
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The caller's list is reordered by the sort. For example, [3, 1, 2] becomes "1:2:3:" with
        /// a trailing colon. An empty list gives an empty string.
        /// </summary>
        public static string GetUserGroupHash(List<long> userGroupIds)
        {
            var result = new StringBuilder();
            userGroupIds.Sort();
            foreach (long groupId in userGroupIds)
            {
                result.Append(groupId);
                result.Append(":");
            }
            return result.ToString();
        }
        
        public static void CopyFingerRecord(ref NTemplate template, byte[] identificationValue, long userId = -1L, long recordId = -1L)
        {
            try
            {
                if (template == null)
                    template = new NTemplate();

                if (template.Fingers == null)
                    template.Fingers = new NFTemplate();

                // Only record 0 of the parsed blob is appended, and any further records in it are
                // skipped. The temporary template is disposed once the using block ends.
                using (NTemplate fingerTemplate = new NTemplate(identificationValue))
                {
                    if (fingerTemplate.Fingers.Records.Count > 0)
                        template.Fingers.Records.Add(fingerTemplate.Fingers.Records[0]);
                }

            }
            catch (Exception)
            {
                // Any exception from parsing or adding is logged and swallowed. The target keeps
                // the records added before, and a bad blob is simply skipped. userId and recordId
                // stay -1 when the caller passes none.
                Log.Info("Invalid user finger template" + userId + "record id:" + recordId);
            }
        }
        public static void CopyIrisRecord(ref NTemplate template, byte[] identificationValue, long userId = -1L, long recordId = -1L)
        {
            try
            {
                if (template == null)
                    template = new NTemplate();

                if (template.Irises == null)
                    template.Irises = new NETemplate();

                using (NTemplate irisTemplate = new NTemplate(identificationValue))
                {
                    if ((irisTemplate.Irises != null) && irisTemplate.Irises.Records.Count > 0)
                        template.Irises.Records.Add(irisTemplate.Irises.Records[0]);
                }
            }
            catch (Exception)
            {
                Log.Info("Invalid user iris template" + userId + "record id:" + recordId);
            }
        }
        
        public static void CopyFaceRecord(ref NTemplate template, byte[] identificationValue, long userId = -1L, long recordId = -1L)
        {
            try
            {
                if (template == null)
                    template = new NTemplate();

                if (template.Faces == null)
                    template.Faces = new NLTemplate();

                using (NTemplate faceTemplate = new NTemplate(identificationValue))
                {
                    if (faceTemplate.Faces.Records.Count > 0)
                        template.Faces.Records.Add(faceTemplate.Faces.Records[0]);
                }
            }
            catch (Exception e)
            {
                Log.Info("Invalid user face template" + userId + "record id:" + recordId);
                // Unlike the finger and iris variants, the face variant also logs the exception
                // itself.
                Log.Error(e);
            }
        }
    }
}

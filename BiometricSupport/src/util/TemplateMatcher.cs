/*
 * Wraps one NBiometricEngine as an in-memory gallery keyed by the decimal text of authentication
 * data ids. AddTemplate enrolls a template, RemoveTemplates deletes by the same id, and
 * RemoveAllMatcherTemplates empties the gallery, each under _dbLock. Identify searches the gallery
 * and GetMatchingScore compares two templates directly, both while holding a lock on the engine
 * object. Identify maps the matched ids back to ints with their scores and flags a duplicate when
 * more than one id matches. Dispose clears the gallery once.
 */
using Neurotec.Biometrics;
using NCheck.Core.LoggerUtil;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace BiometricSupport.util
{
    public class TemplateMatcher : IDisposable
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set after the first Dispose, so repeated calls do nothing.
        /// </summary>
        private bool _isDisposed;
        /// <summary>
        /// Serializes gallery changes (enroll, delete, clear).
        /// </summary>
        private readonly Object _dbLock;
        private NBiometricEngine _engine;

        public TemplateMatcher()
        {
            _dbLock = new Object();
            _engine = new NBiometricEngine();
        }

        /// <summary>
        /// A non-Ok enroll status is only logged, so the caller gets no signal. Exceptions are
        /// logged and rethrown.
        /// </summary>
        public void AddTemplate(int authdataId, byte[] template)
        {
            lock (_dbLock)
            {
                try
                {
                    var subject = NSubject.FromMemory(template);
                    // Identify later parses this id back with int.Parse, for example 42 to "42" to
                    // 42.
                    subject.Id = authdataId.ToString();
                    NBiometricStatus retCode = _engine.Enroll(subject);
                    if (retCode != NBiometricStatus.Ok)
                    {
                        Log.Error(string.Format("Failed add template. Authentication Data {0} Return code {1} ", authdataId, retCode));
                    }
                }
                catch (Exception exc)
                {
                    Log.Error("Failed add template", exc);
                    throw;
                }
            }
        }

        /// <summary>
        /// Compares two serialized templates one-to-one without touching the gallery. The result is
        /// the score of the first matching result. It is 0 when the status is not Ok, when there
        /// are no results, or when any exception is logged and swallowed, so no match and failure
        /// look alike.
        /// </summary>
        public int GetMatchingScore(byte[] templateFirst, byte[] templateSecond)
        {
            int matchingScore = 0;
            try
            {
                var subject1 = NSubject.FromMemory(templateFirst);
                var subject2 = NSubject.FromMemory(templateSecond);
                NBiometricStatus retCode;
                lock (_engine) retCode = _engine.Verify(subject1, subject2);
                if (retCode == NBiometricStatus.Ok && subject2.MatchingResults.Count > 0)
                {
                    matchingScore = subject2.MatchingResults[0].Score;
                }
            }
            catch (Exception ex)
            {
                Log.Error("GetMatchingScore Failed", ex);
            }
            return matchingScore;
        }

        // returns authentication data id and scores
        public Dictionary<int, int> Identify(byte[] template, int far, out bool duplicateUser, out bool noLicense)
        {
            Dictionary<int, int> result = new Dictionary<int, int>();
            duplicateUser = false;
            noLicense = false;
            try
            {
                var subject = NSubject.FromMemory(template);
                NBiometricStatus retCode;
                lock (_engine)
                {
                    // this call's threshold, given back so that the next match on the shared engine keeps its own
                    int threshold = _engine.MatchingThreshold;
                    _engine.MatchingThreshold = far;
                    // The finally block restores the previous threshold even if Identify throws.
                    try { retCode = _engine.Identify(subject); }
                    finally { _engine.MatchingThreshold = threshold; }
                }
                // A non-Ok status returns an empty dictionary with duplicateUser left false.
                if (retCode != NBiometricStatus.Ok)
                {
                    Log.Error("Identify Failed. Code : " + retCode);
                }
                else
                {
                    foreach (var matchingResult in subject.MatchingResults)
                    {
                        // If an id occurs twice, Add throws, and the exception is logged and
                        // rethrown below.
                        result.Add(int.Parse(matchingResult.Id), matchingResult.Score);
                        Log.Info(string.Format("Template record id {0} with score {1}", matchingResult.Id, matchingResult.Score));
                    }
                    // One enrolled template per user is expected. For example, hits on ids 7 and 9
                    // set duplicateUser, but both scores are still returned.
                    if (result.Count > 1)
                    {
                        duplicateUser = true;
                        Log.Error("Multiple templates found for current user");
                    }
                }
            }
            catch (Exception exc)
            {
                Log.Error("Failed to identify", exc);
                throw;
            }
            return result;
        }

        /// <summary>
        /// Deletes by the same string id used at enroll. Failures are logged and rethrown.
        /// </summary>
        public void RemoveTemplates(int authdataId)
        {
            lock (_dbLock)
            {
                try
                {
                    _engine.Delete(authdataId.ToString());
                }
                catch (Exception exc)
                {
                    Log.Error("Failed to remove template", exc);
                    throw;
                }
            }
        }

        public void RemoveAllMatcherTemplates()
        {
            lock (_dbLock)
            {
                // Unlike the other gallery calls, this one has no try/catch, so exceptions reach
                // the caller unlogged.
                _engine.Clear();
            }
        }

        public void Dispose()
        {
            if (!_isDisposed)
            {
                Dispose(true);
                _isDisposed = true;
                GC.SuppressFinalize(this);
            }
        }

        private void Dispose(bool disposing)
        {
            // Only the explicit Dispose path clears the enrolled templates.
            if (disposing)
            {
                _engine.Clear();
            }
        }
    }
}

/*
 * Keeps a biometric template matcher in step with the person records that come back from the data
 * service, and answers identification, enrollment duplicate and one-to-one verification queries
 * against it. Responses arrive through the event aggregator. Each person's non-deleted face,
 * finger and iris templates are converted and added to the matcher under their authentication data
 * id, and a per-person map records which ids were added so they can be removed later. Terminal
 * login, auto-identification changes and the start of attendance for a new database clear the
 * matcher and publish a GetAllPersons request, whose response refills it through the same handler.
 * Identification maps the ids the matcher returns back to persons through that map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BiometricSupport.util;
using Common.UI.EventAggregators;
using log4net;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using Neurotec.Biometrics;
using Neurotec.IO;
using Prism.Events;
using Prism.Ioc;

namespace BiometricSupport.Service
{
    public sealed class BiometricMatchingService : IBiometricMatchingService
    {
        /// <summary>
        /// Maps a person id to the authentication records last added to the matcher for that
        /// person. Identification uses it to turn matcher ids back into persons, and it tells
        /// removal which ids to drop when a person is reloaded.
        /// </summary>
        private Dictionary<long, List<AuthenticationData>> _personAuthenticationDataMap = new Dictionary<long, List<AuthenticationData>>();
        /// <summary>
        /// Static, so every instance of this service shares one matcher, while each instance keeps
        /// its own map.
        /// </summary>
        private static TemplateMatcher _matcher;
        private IEventAggregator _eventAggregator;
        private const int FIRST_SECOND_MATCH_SCORE_DIFF = 12;
        /// <summary>
        /// Together with _databaseId, decides whether START_ATTENDANCE must rebuild the matcher: on
        /// the first start, or when the registered database id has changed.
        /// </summary>
        private bool _isMatcherInitialized = false;
        private string _databaseId;

        /// <summary>
        /// Minimum matcher scores: Identify accepts a top match at RecognitionAccuracy, Verify at
        /// VerificationAccuracy and IdentifyForEnrollment at EnrollmentAccuracy.
        /// </summary>
        public int RecognitionAccuracy { get; set; }
        public int VerificationAccuracy { get; set; }
        public int EnrollmentAccuracy { get; set; }

        public BiometricMatchingService(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            RecognitionAccuracy = 48;
            VerificationAccuracy = 36;
            EnrollmentAccuracy = 48;

            // State changes use the default thread option, while data service responses are
            // delivered on the UI thread.
            _eventAggregator.GetEvent<NCheckStateChangedEvent>().Subscribe(UpdateOnBiometricMatchingServiceChanged);
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Subscribe(APICallReceiveEvent, ThreadOption.UIThread);
        }

        /// <summary>
        /// Dispatches each data service response by its operation. A response whose type differs
        /// from the expected NCheckResponse makes the as cast yield null, so it is ignored, as are
        /// unsuccessful responses.
        /// </summary>
        private void APICallReceiveEvent(NCheckDataServicePayload payload)
        {
            if (payload != null)
            {
                if (payload.Operation == NCheckOperation.GetAllPersons)
                {
                    NCheckResponse<List<Person>> ncr = payload.Response as NCheckResponse<List<Person>>;

                    if (ncr != null && ncr.StatusCode == NCheckResponseStatus.SUCCESS && ncr.ReturnValue != null)
                    {
                        foreach (Person p in ncr.ReturnValue.Where(x => x.AuthenticationData != null))
                        {
                            // No removal first here, because AddTemplateToMatcher itself replaces
                            // the entries of any person already in the map.
                            AddTemplateToMatcher(p, p.AuthenticationData.Where(x => !x.IsDeleted).ToList());
                        }
                    }
                }
                else if (payload.Operation == NCheckOperation.GET_PERSON)
                {
                    NCheckResponse<Person> ncr = payload.Response as NCheckResponse<Person>;

                    if (ncr != null && ncr.StatusCode == NCheckResponseStatus.SUCCESS && ncr.ReturnValue != null)
                    {
                        Person p = ncr.ReturnValue;

                        // Removing before re-adding matters. If the person now has no usable
                        // templates, AddTemplateToMatcher returns early without touching the map,
                        // so without this step their stale templates would still identify them.
                        RemoveTemplateInMatcher(p.PersonID);

                        if (p.AuthenticationData != null && p.AuthenticationData.Count > 0)
                        {
                            AddTemplateToMatcher(p, p.AuthenticationData.Where(x => !x.IsDeleted).ToList());
                        }
                    }
                }
                else if (payload.Operation == NCheckOperation.ADD_USER || payload.Operation == NCheckOperation.UPDATE_BIOMETRICS || payload.Operation == NCheckOperation.CreateUpdateSelfServicePerson)
                {
                    NCheckResponse<Person> ncr = payload.Response as NCheckResponse<Person>;

                    if (ncr != null && ncr.StatusCode == NCheckResponseStatus.SUCCESS && ncr.ReturnValue != null)
                    {
                        RemoveTemplateInMatcher(ncr.ReturnValue.PersonID);

                        if (ncr.ReturnValue.AuthenticationData != null && ncr.ReturnValue.AuthenticationData.Count > 0)
                        {
                            AddTemplateToMatcher(ncr.ReturnValue, ncr.ReturnValue.AuthenticationData.Where(x => !x.IsDeleted).ToList());
                        }
                    }
                }
                else if (payload.Operation == NCheckOperation.EDIT_USER)
                {
                    NCheckResponse<List<Person>> ncr = payload.Response as NCheckResponse<List<Person>>;

                    if (ncr != null && ncr.StatusCode == NCheckResponseStatus.SUCCESS && ncr.ReturnValue != null)
                    {
                        foreach (Person p in ncr.ReturnValue)
                        {
                            RemoveTemplateInMatcher(p.PersonID);

                            if (p.AuthenticationData != null && p.AuthenticationData.Count > 0)
                            {
                                AddTemplateToMatcher(p, p.AuthenticationData.Where(x => !x.IsDeleted).ToList());
                            }
                        }
                    }
                }
                else if (payload.Operation == NCheckOperation.AddAutoIdentification)
                {
                    NCheckResponse<bool> ncr = payload.Response as NCheckResponse<bool>;

                    if (ncr != null && ncr.StatusCode == NCheckResponseStatus.SUCCESS)
                    {
                        // Clearing the matcher and requesting every person rebuilds it from
                        // scratch. The GetAllPersons response re-enters this handler and fills the
                        // matcher through the first branch.
                        InitMatcher();
                        NCheckDataServicePayload requestPayload = new NCheckDataServicePayload
                        {
                            Operation = NCheckOperation.GetAllPersons
                        };

                        _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(requestPayload);
                    }
                }
                else if (payload.Operation == NCheckOperation.DeleteAutoIdentification)
                {
                    NCheckResponse<bool> ncr = payload.Response as NCheckResponse<bool>;

                    if (ncr != null && ncr.StatusCode == NCheckResponseStatus.SUCCESS)
                    {
                        InitMatcher();
                        NCheckDataServicePayload requestPayload = new NCheckDataServicePayload
                        {
                            Operation = NCheckOperation.GetAllPersons
                        };

                        _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(requestPayload);
                    }
                }
                else if (payload.Operation == NCheckOperation.TerminalLogin)
                {
                    NCheckResponse<ClientResponseCode> ncr = payload.Response as NCheckResponse<ClientResponseCode>;

                    if (ncr != null && ncr.StatusCode == NCheckResponseStatus.SUCCESS)
                    {
                        InitMatcher();
                        NCheckDataServicePayload requestPayload = new NCheckDataServicePayload
                        {
                            Operation = NCheckOperation.GetAllPersons
                        };

                        _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(requestPayload);
                    }
                }
            }
        }

        private void UpdateOnBiometricMatchingServiceChanged(NCheckState state)
        {
            if (state == NCheckState.START_ATTENDANCE)
            {
                // Settings are resolved from the container when attendance starts, so a database
                // change made after construction is seen.
                NCheck.Core.Model.Settings settings = Prism.Ioc.ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
                string databaseId = settings.RegistrationInfo.DatabaseId;

                // If the settings' DatabaseId is null, _databaseId stays null after the rebuild,
                // so every later START_ATTENDANCE rebuilds again.
                if (!_isMatcherInitialized || _databaseId == null || !_databaseId.Equals(databaseId))
                {
                    _isMatcherInitialized = true;
                    InitMatcher();
                    _databaseId = settings.RegistrationInfo.DatabaseId;
                    NCheckDataServicePayload requestPayload = new NCheckDataServicePayload
                    {
                        Operation = NCheckOperation.GetAllPersons
                    };

                    _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(requestPayload);
                }
            }
        }

        /// <summary>
        /// Empties the shared matcher and the person map, or creates the matcher on first use.
        /// Every full reload calls this before GetAllPersons is requested.
        /// </summary>
        public void InitMatcher()
        {
            try
            {
                DateTime startTime = DateTime.Now;

                if (_matcher != null)
                {
                    Log.Info("Matcher already exist");
                    try
                    {
                        // The map is cleared after the matcher. If RemoveAllMatcherTemplates
                        // throws, the map keeps its entries and the error is only logged.
                        _matcher.RemoveAllMatcherTemplates();
                        _personAuthenticationDataMap.Clear();
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex);
                    }
                }
                else
                {
                    _matcher = new TemplateMatcher();
                }

                Log.Info(string.Format("Init matcher took {0}", (DateTime.Now - startTime).TotalMilliseconds));
            }
            catch (Exception ex)
            {
                Log.Error("Error with initial synchronization of templates");
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Adds one or more persons' templates to the matcher and replaces their map entries.
        /// Errors are logged, not thrown.
        /// </summary>
        public void AddTemplateToMatcher(Person p, List<AuthenticationData> authenticationData)
        {
            try
            {
                if (authenticationData == null)
                {
                    Log.Info("AddTemplateToMatcher authenticationData is null ");
                    return;
                }

                BiometricType[] biometricModalities = new BiometricType[] { BiometricType.FACE, BiometricType.FINGER, BiometricType.IRIS };

                // Records with another modality or without a template are dropped. If none remain,
                // the method returns before touching the map, so any templates already held for
                // the person stay in the matcher.
                IEnumerable<AuthenticationData> biometric = authenticationData.Where(x => biometricModalities.Contains(x.Modality) && x.Template != null);

                if (biometric.Count() == 0)
                {
                    Log.Info("AddTemplateToMatcher biometric is empty ");
                    return;
                }

                // Grouping uses each record's own PersonID, so a list that spans several persons
                // updates each of them separately.
                foreach (var authDataGroup in biometric.GroupBy(x => x.PersonID))
                {
                    // When the person is absent, FirstOrDefault returns the default pair (key 0,
                    // null list), which the comparison below detects.
                    KeyValuePair<long, List<AuthenticationData>> existing = _personAuthenticationDataMap.FirstOrDefault(x => x.Key == authDataGroup.Key);

                    if (!existing.Equals(default(KeyValuePair<long, List<AuthenticationData>>)))
                    {
                        foreach (AuthenticationData ad1 in existing.Value)
                        {
                            _matcher.RemoveTemplates((int)ad1.AuthenticationDataID);
                        }

                        _personAuthenticationDataMap.Remove(authDataGroup.Key);
                    }

                    // The whole group is recorded, including records whose conversion yields no
                    // template, so a later removal also asks the matcher to drop those ids.
                    _personAuthenticationDataMap.Add(authDataGroup.Key, authDataGroup.ToList()); //Key это  PersonId

                    foreach (AuthenticationData authData in authDataGroup)
                    {
                        NTemplate ntemplate = null;

                        if(authData.Template!=null)
                        {
                            switch (authData.Modality)
                            {
                                case BiometricType.FACE:
                                    // MatchingHelper converts the stored bytes into an NTemplate
                                    // for the record's modality. If it leaves ntemplate null,
                                    // nothing is added for that record.
                                    MatchingHelper.CopyFaceRecord(ref ntemplate, authData.Template, -1, -1);
                                    break;

                                case BiometricType.IRIS:
                                    MatchingHelper.CopyIrisRecord(ref ntemplate, authData.Template, -1, -1);
                                    break;

                                case BiometricType.FINGER:
                                    MatchingHelper.CopyFingerRecord(ref ntemplate, authData.Template, -1, -1);
                                    break;

                                default:
                                    continue;
                            }

                            if (ntemplate != null)
                            {
                                // The template is serialized into an NBuffer, and its bytes are
                                // copied into the matcher under the record's id before the buffer
                                // is disposed.
                                using (NBuffer templateBuffer = ntemplate.Save())
                                {
                                    _matcher.AddTemplate((int)authData.AuthenticationDataID, templateBuffer.ToArray());
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the remaining groups. The current person's map entry may
                // already be recorded without all of its templates having been added.
                Log.Error("Synchronizing templates from matcher failed");
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Drops every template recorded for the person and then the map entry. An unknown person
        /// id does nothing. If the matcher throws partway, the entry stays and the error is only
        /// logged.
        /// </summary>
        public void RemoveTemplateInMatcher(long personId)
        {
            try
            {
                List<AuthenticationData> authenticationDataList = null;

                if (_personAuthenticationDataMap.ContainsKey(personId))
                {
                    authenticationDataList = _personAuthenticationDataMap[personId];
                }

                if (authenticationDataList != null)
                {
                    foreach (AuthenticationData ad1 in authenticationDataList)
                    {
                        _matcher.RemoveTemplates((int)ad1.AuthenticationDataID);
                    }
                    _personAuthenticationDataMap.Remove(personId);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Removing templates from matcher failed");
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Recognition path: a failure is logged and returns an empty or partly built list instead
        /// of throwing.
        /// </summary>
        public List<long> Identify(byte[] template)
        {
            return IdentifyImpl(template, RecognitionAccuracy, true);
        }

        /// <summary>
        /// Enrollment path: uses EnrollmentAccuracy and lets failures propagate to
        /// CanAssignAuthenticationData.
        /// </summary>
        public List<long> IdentifyForEnrollment(byte[] template)
        {
            return IdentifyImpl(template, EnrollmentAccuracy, false);
        }

        /// <summary>
        /// Returns the best matching person first, followed by any other persons whose scores come
        /// too close to it. An empty list means no acceptable match. A person can appear more than
        /// once if several of their records qualify.
        /// </summary>
        public List<long> IdentifyImpl(byte[] template, int recognitionAccuracy, bool isRecognition = false)
        {
            List<long> retVal = new List<long>();

            if (template == null)
            {
                Log.Error("Identify called with null template");
                return retVal;
            }

            try
            {
                bool isDuplicate = false;
                bool isDirty = false;

                // With accuracy 48, firstSecondMatchScoreDiff is 48/5 = 9 (integer division) and
                // thirdSecondMatchScoreDiff is 48 - 18 = 30. The clamp keeps the latter at 0 or
                // above for negative accuracies.
                int firstSecondMatchScoreDiff = recognitionAccuracy / 5;
                int thirdSecondMatchScoreDiff = recognitionAccuracy - firstSecondMatchScoreDiff * 2;

                if (thirdSecondMatchScoreDiff < 0)
                {
                    thirdSecondMatchScoreDiff = 0;
                }

                // Recognition queries the matcher at the lower threshold (30 in the example), so
                // near misses of other persons come back for the ambiguity check below. Enrollment
                // queries at the full accuracy.
                int matchingScore = isRecognition ? thirdSecondMatchScoreDiff : recognitionAccuracy;
                Dictionary<int, int> adIdDictionary = _matcher.Identify(template, matchingScore, out isDuplicate, out isDirty);

                if (adIdDictionary != null && adIdDictionary.Count > 0)
                {
                    // Pairs each matched id and score with the map record holding that id, sorted
                    // by score from highest to lowest. This is a deferred query, so each Count,
                    // First and loop below re-runs the lookup against the map.
                    var matches = adIdDictionary.Select(id => _personAuthenticationDataMap.Where(p => p.Value.Any(ad => ad.AuthenticationDataID == id.Key)).Select(pi => new KeyValuePair<AuthenticationData, KeyValuePair<int, int>>(pi.Value.FirstOrDefault(adi => adi.AuthenticationDataID == id.Key), id)).FirstOrDefault()).OrderByDescending(x => x.Value.Value);

                    // The top score must still reach the full accuracy. A recognition hit that
                    // only passed the lower matcher threshold yields an empty list.
                    if (matches.Count() > 0 && matches.First().Value.Value >= recognitionAccuracy)
                    {
                        retVal.Add(matches.First().Key.PersonID);

                        foreach (KeyValuePair<AuthenticationData, KeyValuePair<int, int>> r in matches)
                        {
                            if (r.Key.PersonID != retVal[0])
                            {
                                // Only other persons scoring within firstSecondMatchScoreDiff of
                                // the top are considered. With a diff of 9 and a top score of 60,
                                // that means scores above 51.
                                if (r.Value.Value > matches.First().Value.Value - firstSecondMatchScoreDiff)
                                {
                                    // -firstSecondMatchScoreDiff / 2 truncates toward zero, so
                                    // with a diff of 9 it is -4, and a score above 56 is added
                                    // outright. A score from 52 to 56 is added only if the top
                                    // person has no more matched records than this person.
                                    if (r.Value.Value > (-firstSecondMatchScoreDiff / 2) + matches.First().Value.Value)
                                    {
                                        retVal.Add(r.Key.PersonID);
                                        isDuplicate = true;

                                        Log.Error("Duplicate with : " + r.Key.Person?.EmployeeCode);
                                    }
                                    else if (matches.Count(x => x.Key.PersonID == retVal[0]) <= matches.Count(x => x.Key.PersonID == r.Key.PersonID))
                                    {
                                        retVal.Add(r.Key.PersonID);
                                        isDuplicate = true;

                                        Log.Error("Duplicate with : " + r.Key.Person?.EmployeeCode);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // For recognition, whatever list was built before the failure is returned.
                Log.Error("Identify failed");
                Log.Error(ex);
                // An enrolment's duplicate check that could not run approves nothing: its caller refuses.
                if (!isRecognition)
                    throw;
            }

            return retVal;
        }

        /// <summary>
        /// One logger for this type, shared by every method here, including the static-matcher
        /// paths.
        /// </summary>
        static readonly ILogger Log = LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// One-to-one comparison: true only when the matcher's score for the two templates reaches
        /// VerificationAccuracy (36 by default). A null first template or any exception gives
        /// false.
        /// </summary>
        public bool Verify(byte[] template, byte[] templateOther)
        {
            bool retVal = false;

            if (template == null)
            {
                Log.Error("Identify called with null template");
                return retVal;
            }

            try
            {
                // Only the first template is checked for null; templateOther goes to the matcher
                // as given.
                if (_matcher.GetMatchingScore(template, templateOther) >= VerificationAccuracy)
                {
                    retVal = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Identify failed");
                Log.Error(ex);
            }

            return retVal;
        }

        /// <summary>
        /// Decides whether a new template may be enrolled for its person: it is refused if
        /// enrollment identification finds any other person, or if the check throws.
        /// </summary>
        public bool CanAssignAuthenticationData(AuthenticationData authenticationData)
        {
            try
            {
                List<long> matchedPersons = IdentifyForEnrollment(authenticationData.Template);

                if (matchedPersons != null)
                {
                    // The person's own matches are excluded, so adding another template for
                    // someone already enrolled is allowed.
                    List<long> filteredMatchedPersons = matchedPersons
                    .Where(x => x != authenticationData.PersonID)
                    .ToList();

                    if (filteredMatchedPersons.Count > 0)
                    {
                        foreach (long personID in filteredMatchedPersons)
                        {
                            Log.Info(string.Format("{0} matching with {1}", new object[] { authenticationData.PersonID, personID }));
                        }

                        return false;
                    }
                }

                return true;
            }
            catch
            {
                // Any exception refuses the assignment, including a rethrow from IdentifyImpl and
                // a null authenticationData.
                return false;
            }
        }
    }
}

/*
 * Lets an operator review unrecognised biometric captures from a date range, attach the selected
 * ones to the active person, or delete single captures. Every data operation is sent as an
 * NCheckDataServicePayload on NCheckDataServiceRequestEvent, and the reply comes back on
 * NCheckDataServiceResponseEvent. The last payload sent is stored in a field, and only the reply
 * that equals it is handled. Loading waits until the view raises LoadedCommand. After that, every
 * change to StartDate or EndDate requests the list again. Unloading the view unsubscribes the
 * reply handler.
 */
using NCheck.Core;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheckStandalone.Domain;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Common.UI.EventAggregators;
using MaterialDesignThemes.Wpf;

namespace NCheckStandalone.ViewModels
{
    /// <summary>
    /// Add Un identified Id data View model
    /// </summary>
    public class AddUnidentifiedIdDataUserControlViewModel : BindableBase
    {
        #region Private Variables
        private static ILogger _logger = LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        //NCheck Admin service referencce
        private INCheckAdminService _nCheckService;
        /// <summary>
        /// Used only in EnrollUnidentifiedBiometrics for the duplicate check. It stays null if the
        /// constructor cannot resolve it.
        /// </summary>
        IBiometricMatchingService _bioMatchingService;

        //Active person in the application
        private Person _activePerson;

        //Event aggregator variable
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Holds the last request published by load, delete or enroll.
        /// NCheckDataServiceResponseReceived compares each reply against it. It is null until the
        /// first request is sent.
        /// </summary>
        private NCheckDataServicePayload payload;
       
        #endregion

        #region Properties

        /// <summary>
        /// To check the visitor registration scenario
        /// </summary>
        public bool IsVisitorRegistration
        {
            // When true, EnrollUnidentifiedBiometrics skips the duplicate check and attaches every
            // selected capture.
            get { return isVisitorRegistration; }
            set { SetProperty(ref isVisitorRegistration, value); }
        }
        private bool isVisitorRegistration;


        /// <summary>
        /// Informs whether there is an error
        /// </summary>
        public bool HasError
        {
            // Set only by the reply to an enroll request: cleared on success, set on a not-found
            // or any other failure status.
            get { return hasError; }
            set { SetProperty(ref hasError, value); }
        }
        private bool hasError;

        /// <summary>
        /// Error message to be displayed
        /// </summary>
        public string ErrorMessage
        {
            get { return errorMessage; }
            set { SetProperty(ref errorMessage, value); }
        }
        private string errorMessage;

        /// <summary>
        /// Flag to indicate that data is being loaded
        /// </summary>
        public bool IsBusy
        {
            // Set true when a load or delete request is published. It is cleared in the finally
            // block of that reply's branch. Enroll requests never touch it.
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }
        private bool isBusy;

        /// <summary>
        /// Informs the user of displayed content
        /// </summary>
        public string InfoMessage
        {
            get { return infoMessage; }
            set { SetProperty(ref infoMessage, value); }
        }
        private string infoMessage;

        /// <summary>
        /// The selected modality / modalities to search for
        /// </summary>
        public List<PeripheralType?> Modality
        {
            // Passed unchanged as the "modality" entry of the load request. The constructor sets
            // it to null and nothing here changes it.
            get { return modality; }
            set { SetProperty(ref modality, value); }
        }
        private List<PeripheralType?> modality;
        /// <summary>
        /// While true, date changes do not trigger a reload. The constructor sets it, and Loaded
        /// clears it, so the initial date assignments publish no request before the view exists.
        /// </summary>
        bool _updateSkipFlag;

        /// <summary>
        /// Start date for search
        /// </summary>
        public DateTime StartDate
        {
            get { return startDate; }
            set { SetProperty(ref startDate, value);
                // After Loaded, each date change publishes a new load request and replaces
                // payload. A reply to an earlier request is then handled only if it still equals
                // the new payload.
                if (!_updateSkipFlag) LoadUnIdentifiedImages();
            }
        }
        private DateTime startDate;

        /// <summary>
        /// End date for search
        /// </summary>
        public DateTime EndDate
        {
            get { return endDate; }
            set {
                SetProperty(ref endDate, value);

                if (!_updateSkipFlag) LoadUnIdentifiedImages();
                }
        }
        private DateTime endDate;

        /// <summary>
        /// List of Un identified Id Data Wrapper
        /// </summary>
        public ObservableCollection<UnIdentifiedIdDataWrapper> UnIdentifiedIdDataWrapperList
        {
            // Replaced wholesale on each successful load, which raises PropertyChanged for this
            // name. EnrollCommand observes that name, so its CanExecute is re-evaluated.
            get { return unIdentifiedIdDataWrapperList; }
            set { SetProperty(ref unIdentifiedIdDataWrapperList, value); }
        }
        private ObservableCollection<UnIdentifiedIdDataWrapper> unIdentifiedIdDataWrapperList;

        /// <summary>
        /// Enroll un identified images
        /// </summary>
        public ICommand EnrollCommand { get; set; }

        /// <summary>
        /// Toggle selection state of checkbox
        /// </summary>
        public ICommand SelectStateChangedCommand { get; set; }

        /// <summary>
        /// Delete unidentified Id Data
        /// </summary>
        public ICommand DeleteUnidentifiedDataCommand { get; set; }

        /// <summary>
        /// Loaded command
        /// </summary>
        public ICommand LoadedCommand { get; set; }

        /// <summary>
        /// Unload command
        /// </summary>
        public ICommand UnLoadedCommand { get; set; }

        #endregion

        /// <summary>
        /// Constructor: Add unidentified id data
        /// </summary>
        /// <param name="regionManager">NCheck region manager</param>
        /// <param name="eventAggregator">NCheck event aggregator</param>
        public AddUnidentifiedIdDataUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, Person activePerson, bool isVisitorRegistration= false)
        {
            // Set before the dates are assigned, so their setters skip LoadUnIdentifiedImages.
            _updateSkipFlag = true;
            Modality = null;
            _eventAggregator = eventAggregator;
            _updateSkipFlag = true;

            // Resolved from the Prism container rather than injected.
            _nCheckService = ContainerLocator.Container.Resolve<INCheckAdminService>();

            ////Get the active person
            _activePerson = activePerson;

            ////Initialize the un identified Id data wrapper list
            UnIdentifiedIdDataWrapperList = new ObservableCollection<UnIdentifiedIdDataWrapper>();

            ////Initialize the commands 
            EnrollCommand = new DelegateCommand(EnrollUnidentifiedBiometrics, CanEnrollUnidentifiedBiometrics)
                                .ObservesProperty(() =>UnIdentifiedIdDataWrapperList);

            // A row's IsSelected change does not raise a change on the list property. This command
            // raises it so EnrollCommand re-checks CanEnrollUnidentifiedBiometrics.
            SelectStateChangedCommand = new DelegateCommand(UpdateList);

            LoadedCommand = new DelegateCommand(Loaded);

            UnLoadedCommand = new DelegateCommand(UnLoaded);

            // Takes the row's wrapper as its parameter; see DeleteUnidentifiedData.
            DeleteUnidentifiedDataCommand = new DelegateCommand<object>(DeleteUnidentifiedData);

            ////Setup the start and end dates
            StartDate = DateTime.Now.AddMonths(-1);
            // The default range is the last month up to now. For example, opened on 15 March, it
            // runs from 15 February to 15 March.
            EndDate = DateTime.Now;
            IsVisitorRegistration = isVisitorRegistration;

            try
            {
                // Resolved by the name "BiometricMatchingService". A failure is only logged, and
                // the field stays null.
                _bioMatchingService =
                                        ContainerLocator.Container.Resolve<IBiometricMatchingService>("BiometricMatchingService");
            }
            catch (Exception ex)
            {
                _logger.Error("Biometric matching service not resolved");
            }
            // Subscribed last, on the UI thread, so the handler can update bound properties and
            // the ObservableCollection directly.
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Subscribe(NCheckDataServiceResponseReceived, ThreadOption.UIThread);
        }

        /// <summary>
        /// Callback when a data service request receives a response
        /// </summary>
        /// <param name="c">Data service response</param>
        private void NCheckDataServiceResponseReceived(NCheckDataServicePayload c)
        {
            try
            {
                // Ignores replies to other screens' requests. If payload is still null, this
                // throws and the outer catch logs it.
                if (payload.Equals(c))
                {
                    // A successful enroll closes the hosting dialog and passes _activePerson as
                    // its result. Failures keep the dialog open and show an error.
                    if (c.Operation == NCheckOperation.UPDATE_BIOMETRICS)
                    {
                        //Get the response
                        NCheckResponse<Person> response = c.Response as NCheckResponse<Person>;
                        if (response.StatusCode == NCheckResponseStatus.SUCCESS)
                        {
                            HasError = false;
                            ErrorMessage = "";
                            //Close the dialog
                            DialogHost.CloseDialogCommand.Execute(_activePerson, null);
                        }
                        else if(response.StatusCode == NCheckResponseStatus.USER_NOT_AVAILABLE)
                        {
                            
                            HasError = true;
                            ErrorMessage = Resource.PersonNotFound_Str;
                            _logger.Error(response.StatusDescription);
                        }
                        else
                        {
                            HasError = true;
                            ErrorMessage = Resource.ErrorOccurredWhileEnrollingUnIdentifiedData_Str;
                            _logger.Error(response.StatusDescription);
                        }
                    }
                    else if ((c.Operation == NCheckOperation.GET_UNIDENTIFIED_ID_DATA))
                    {
                        try
                        {
                            //Get the response
                            NCheckResponse<List<UnIdentifiedIdData>> response = c.Response as NCheckResponse<List<UnIdentifiedIdData>>;

                            //If the data is valid
                            if (response.StatusCode == NCheckResponseStatus.SUCCESS)
                            { 
                                // The old collection is emptied first. Row selections are not
                                // carried over, because new wrappers are built for each load.
                                UnIdentifiedIdDataWrapperList.Clear();
                                List<UnIdentifiedIdDataWrapper> tempList = new List<UnIdentifiedIdDataWrapper>();
                                // Only captures with both template and raw data become rows. The
                                // rest are dropped silently.
                                foreach (UnIdentifiedIdData idData in response.ReturnValue)
                                {
                                    //Add this to the list
                                    if (idData.TemplateData != null && idData.RawData != null)
                                    {
                                        tempList.Add(new UnIdentifiedIdDataWrapper() { UnIdentifiedIdData = idData });
                                    }
                                }
                                // Newest first by the event log's local time. For example,
                                // captures at 09:30, 11:00 and 10:05 are shown as 11:00, 10:05,
                                // 09:30.
                                UnIdentifiedIdDataWrapperList = new ObservableCollection<UnIdentifiedIdDataWrapper>(tempList.OrderByDescending(x => x.UnIdentifiedIdData.UnIdentifiedEventLog.timeLocal).ToList()); 
                            }
                            else
                            {
                                //Clear the list
                                UnIdentifiedIdDataWrapperList.Clear();

                                //Write log
                                _logger.Error("Failed to get Un identified images");
                            }
                            //Update the info message
                           InfoMessage =  (UnIdentifiedIdDataWrapperList.Count() == 0) ? Resource.NoUnidentifiedBiometricsFound_Str : "";
                        }
                        catch (Exception ex)
                        {
                            _logger.Error(ex);
                        }
                        finally
                        {
                            // Runs even when the cast or the loop throws, so the busy indicator is
                            // always cleared for a load reply.
                            IsBusy = false;
                        }
                    }
                    else if ((c.Operation == NCheckOperation.REMOVE_UNIDENTIFIED_ID_DATA))
                    {
                        try
                        {
                            //Get the response
                            NCheckResponse<UnIdentifiedIdData> response = c.Response as NCheckResponse<UnIdentifiedIdData>;
                            // The request echoed in the reply identifies which capture was
                            // deleted. DeleteUnidentifiedData put the unwrapped UnIdentifiedIdData
                            // there.
                            var unidentifiedIdData = c.Request as UnIdentifiedIdData;

                            //If the data is valid
                            if (response.StatusCode == NCheckResponseStatus.SUCCESS)
                            {
                                // Matched by UnidentifiedIdDataID, not by reference. An ID no
                                // longer shown leaves the list unchanged.
                                var deletedItem = UnIdentifiedIdDataWrapperList.Where(x => x.UnIdentifiedIdData.UnidentifiedIdDataID == unidentifiedIdData.UnidentifiedIdDataID).FirstOrDefault();
                                if (deletedItem != null)
                                    UnIdentifiedIdDataWrapperList.Remove(deletedItem);

                                //Update the info message
                                InfoMessage = (UnIdentifiedIdDataWrapperList.Count() == 0) ? Resource.NoUnidentifiedBiometricsFound_Str : "";
                            }
                            else
                            {
                                //Write log
                                _logger.Error(response.StatusDescription);
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                        finally
                        {
                            // Runs for every delete reply, success or not. The property change
                            // makes EnrollCommand re-evaluate, since a removed row may have been
                            // the only selected one.
                            IsBusy = false;
                            RaisePropertyChanged("UnIdentifiedIdDataWrapperList");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner try blocks, such as a null payload or a reply
                // whose Response is not of the expected type in the enroll branch.
                _logger.Error("Error in AdminAPICallResponseReceived");
                _logger.Error(ex);
            }
        }
        /// <summary>
        /// Called when view loaded completes
        /// </summary>
        private void Loaded()
        {

            // Clearing the flag first means later date edits reload the list. The explicit call
            // performs the first load.
            _updateSkipFlag = false;
            LoadUnIdentifiedImages();
        }

        private void UnLoaded()
        {
            // After this, no replies reach the handler. Loaded does not subscribe again.
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Unsubscribe(NCheckDataServiceResponseReceived);
        }
        /// <summary>
        /// Called to delete the unidentified biometrics
        /// </summary>
        /// <param name="obj"></param>
        private void DeleteUnidentifiedData(object obj)
        {
            try
            {
                // Anything other than a wrapper is ignored, and no request is sent.
                var unidentifiedIdData = obj as UnIdentifiedIdDataWrapper;
                if(unidentifiedIdData != null)
                {
                    // Replaces payload, so the handler now accepts only this delete's reply.
                    payload = new NCheckDataServicePayload()
                    {
                        Operation = NCheckOperation.REMOVE_UNIDENTIFIED_ID_DATA,
                        Request = unidentifiedIdData.UnIdentifiedIdData
                    };
                    IsBusy = true;
                    _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(payload);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return;
            }
        }

        /// <summary>
        /// Called when select state changed in datagrid to revaluate the selected rows
        /// </summary>
        private void UpdateList()
        {
            RaisePropertyChanged("UnIdentifiedIdDataWrapperList");
        }


        /// <summary>
        /// Checks feasibility to enroll unidentified data
        /// </summary>
        /// <returns></returns>
        private bool CanEnrollUnidentifiedBiometrics()
        {
            // Enroll is available only while at least one row is selected. An empty list disables
            // it.
            return UnIdentifiedIdDataWrapperList.Any(x => x.IsSelected);
        }


        /// <summary>
        /// Enroll unidentified biometrics
        /// </summary>
        private void EnrollUnidentifiedBiometrics()
        {
            try
            {
                //Create the list of authentication data to enroll
                List<AuthenticationData> authenticationDataList =
                                                        new List<AuthenticationData>();

                //Add all selected items
                foreach (UnIdentifiedIdDataWrapper dataWrapper in UnIdentifiedIdDataWrapperList.Where(x => x.IsSelected))
                {
                    //Create the authentication data
                    var isSuccessOperation = true;
                    // Each selected row becomes one AuthenticationData for the active person. It
                    // carries the raw image as Image, the template, and the modality from
                    // ConvertModalityType.
                    AuthenticationData authenticationData = new AuthenticationData()
                    {
                        Image = dataWrapper.UnIdentifiedIdData.RawData,
                        Modality = ConvertModalityType(dataWrapper),
                        PersonID = _activePerson.PersonID,
                        Template = dataWrapper.UnIdentifiedIdData.TemplateData
                    };
                    // For non-visitors, the matching service decides whether the capture may be
                    // assigned. A rejected capture is logged by its ID and left out, while the
                    // other selected rows are still sent.
                    if (!IsVisitorRegistration)
                        isSuccessOperation = _bioMatchingService.CanAssignAuthenticationData(authenticationData);

                    //Add the selected item to the list
                    if (isSuccessOperation)
                        authenticationDataList.Add(authenticationData);
                    else
                    {
                        _logger.Error("Duplicate check failed in enrolling unidentified data : " + dataWrapper.UnIdentifiedIdData.UnidentifiedIdDataID);
                    }
                }

                if (authenticationDataList.Count == 0)
                {
                    HasError = true;
                    ErrorMessage = Resource.ErrorOccurredWhileEnrollingUnIdentifiedData_Str;
                    return;
                }

                //Enroll authentication data
                Dictionary<string, object> enrollmentData = new Dictionary<string, object>();
                // The person ID is sent both in the parameter map and inside each
                // AuthenticationData.
                enrollmentData.Add("personId", _activePerson.PersonID);
                payload = new NCheckDataServicePayload()
                {
                    Operation = NCheckOperation.UPDATE_BIOMETRICS,
                    ParameterMap = enrollmentData,
                    Request = authenticationDataList
                };
                // Publishes without setting IsBusy. The result is seen only through HasError,
                // ErrorMessage or the dialog closing.
                _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(payload);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        #region Private Functions

        /// <summary>
        /// Converts peripheral type to biometric type
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        private BiometricType ConvertModalityType(UnIdentifiedIdDataWrapper c)
        {
            // Iris is the default. Every peripheral type other than FaceCamera and Voice maps to
            // Iris.
            BiometricType modality = BiometricType.IRIS;
            if (c.UnIdentifiedIdData.Peripheral.PeripheralType == PeripheralType.FACE)
            {
                modality = BiometricType.FACE;
            }
            else if (c.UnIdentifiedIdData.Peripheral.PeripheralType == PeripheralType.VOICE)
            {
                modality = BiometricType.VOICE;
            }
            return modality;
        }
        
        /// <summary>
        /// Loads the un identified images
        /// </summary>
        private void LoadUnIdentifiedImages()
        {
            try
            {
                // Keys "startDate", "endDate" and "modality" carry the current filter values.
                // Modality may be null.
                Dictionary<string, object> parameterMap = new Dictionary<string, object> { { "startDate", StartDate }, { "endDate", EndDate }, { "modality", Modality } };
                // Stored so the handler accepts the matching GetUnIdentifiedIdData reply.
                payload = new NCheckDataServicePayload()
                {
                    ParameterMap =parameterMap,
                    Operation = NCheckOperation.GET_UNIDENTIFIED_ID_DATA
                };
                // Set before publishing. The load branch of the reply handler clears it in its
                // finally block.
                IsBusy = true;
                _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(payload);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        #endregion
    }
}

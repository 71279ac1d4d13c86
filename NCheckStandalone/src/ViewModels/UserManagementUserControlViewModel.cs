/*
 * A WPF view model for a user-management screen. It loads the people list through the admin
 * service on a worker thread and tracks one active person. It fetches that person's biometrics and
 * passes by publishing request payloads on the event aggregator's request event. Replies arrive on
 * the response event, and one handler, marshalled to the UI thread, dispatches them by operation.
 * For delete and update operations, the handler acts only on a reply that equals the request last
 * stored in currentPayload. Dialogs for adding, editing, enrolling and confirming are shown
 * through the "RootDialog" host. Search filtering works only after the Loaded command has received
 * the view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Common.UI.EventAggregators;
using Common.UI.ViewModels;
using Common.UI.Views;
using MaterialDesignThemes.Wpf;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Util.URLUtils;
using NCheckStandalone.Views;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Image = System.Drawing.Image;
using ConfirmationMessageUsrControl = Common.UI.Views.ConfirmationMessageUsrControl;
using ConfirmationMessageUsrControlViewModel =
    Common.UI.ViewModels.ConfirmationMessageUsrControlViewModel;
using PassUserControl = NCheckStandalone.Views.PassUserControl;
using TextBox = System.Windows.Controls.TextBox;
using DataGrid = System.Windows.Controls.DataGrid;
using UserControl = System.Windows.Controls.UserControl;
using BiometricEnrollUserControl = Common.UI.Views.BiometricEnrollUserControl;
using BiometricEnrollUserControlViewModel = Common.UI.ViewModels.BiometricEnrollUserControlViewModel;

namespace NCheckStandalone.ViewModels
{
    /// <summary>
    /// Backs the user list, detail panel and search box. Person selection drives a chain of
    /// published requests: the person's details, then their passes. The constructor subscribes to
    /// the response event and UnLoaded unsubscribes from it.
    /// </summary>
    public class UserManagementUserControlViewModel : BindableBase, INavigationAware
    {
        #region Fields

        /// <summary>
        /// The logger is keyed by this class's type, found through reflection on the running
        /// method.
        /// </summary>
        private static readonly ILogger Log =
            LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The region manager and event aggregator are kept so they can be handed to the view
        /// models of the dialogs this class opens.
        /// </summary>
        private readonly IRegionManager regionManager;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// This is resolved from the container and read only in the constructor. There its
        /// Application name is compared with the surveillance client name.
        /// </summary>
        private ClientInfo clientInfo;
        /// <summary>
        /// This is used only by GetPersonList, which runs on a worker thread.
        /// </summary>
        private INCheckAdminService adminService;
        /// <summary>
        /// Always set through ActivePerson so that the dependent properties are raised and the
        /// details are reloaded.
        /// </summary>
        private Person activePerson;
        /// <summary>
        /// Stays null until Loaded finds the named element in the view. ItemFilter and
        /// SearchTxtBox_TextChanged read it without a null check, so they rely on Loaded having
        /// succeeded.
        /// </summary>
        private TextBox searchTxtBox;
        private DataGrid dataGridUser;
        private bool isBusy;
        private bool isSurveillance;
        private bool isStandalone;
        /// <summary>
        /// Each entry pairs a stored authentication record with the bitmap decoded from its image
        /// bytes, or null when it had none. ClearBiometricImages disposes the bitmaps.
        /// </summary>
        private ObservableCollection<KeyValuePair<AuthenticationData, Bitmap>> currentBiometricImages;
        private ObservableCollection<PassAssignment> currentPasses;
        private ObservableCollection<Person> personList;
        /// <summary>
        /// Holds the most recent request published by a user action. Responses for DELETE_USER,
        /// UPDATE_BIOMETRICS, DELETE_BIOMETRICS and UPDATE_PASSASSIGNMENT are handled only when
        /// they equal this payload. Publishing a newer request therefore makes an earlier reply of
        /// those kinds be ignored. RefreshPasses and RefreshPersonDetails publish local payloads
        /// and do not replace it.
        /// </summary>
        private NCheckDataServicePayload currentPayload;

        #endregion

        #region Properties

        public Person ActivePerson
        {
            get { return activePerson; }
            set
            {
                // The SetProperty result is ignored, so the two notifications and the detail
                // refresh below run on every assignment, even when the same person is assigned
                // again.
                SetProperty(ref activePerson, value, nameof(ActivePerson));
                RaisePropertyChanged(nameof(UserImage));
                RaisePropertyChanged(nameof(FullName));
                // Publishes GET_PERSON for the new person, or clears the biometric images when the
                // value is null. The reply later fills the images and triggers a pass refresh.
                RefreshPersonDetails();
            }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value, nameof(IsBusy)); }
        }

        public bool IsSurveillance
        {
            get { return isSurveillance; }
            set { SetProperty(ref isSurveillance, value, nameof(IsSurveillance)); }
        }

        public bool IsStandalone
        {
            get { return isStandalone; }
            set { SetProperty(ref isStandalone, value, nameof(IsStandalone)); }
        }

        /// <summary>
        /// Computed on read from the active person. For example, "Ana" and "Lee" give "ANA LEE". It
        /// is an empty string when nobody is selected.
        /// </summary>
        public string FullName
        {
            get
            {
                if (ActivePerson != null)
                    return (ActivePerson.FirstName + " " + ActivePerson.LastName).ToUpper();
                else
                    return "";
            }
        }

        public ObservableCollection<KeyValuePair<AuthenticationData, Bitmap>> CurrentBiometricImages
        {
            get { return currentBiometricImages; }
            set { SetProperty(ref currentBiometricImages, value, nameof(CurrentBiometricImages)); }
        }

        public ObservableCollection<PassAssignment> CurrentPasses
        {
            get { return currentPasses; }
            set { SetProperty(ref currentPasses, value, nameof(CurrentPasses)); }
        }

        /// <summary>
        /// Decodes the thumbnail bytes on every read. The decoded image is copied into a new Bitmap
        /// so that the stream and the intermediate image can be disposed. Each read returns a fresh
        /// bitmap, or null when there is no person or no thumbnail.
        /// </summary>
        public Bitmap UserImage
        {
            get
            {
                if (ActivePerson != null && ActivePerson.thumbnail != null)
                {
                    using (MemoryStream ms = new MemoryStream(ActivePerson.thumbnail))
                    {
                        using (var streamImage = Image.FromStream(ms)) return new Bitmap(streamImage);
                    }
                }
                else
                    return null;
            }
        }

        public ObservableCollection<Person> PersonList
        {
            get { return personList; }
            set { SetProperty(ref personList, value, nameof(PersonList)); }
        }

        /// <summary>
        /// The commands are bound by the view and wired to private handlers in the constructor.
        /// </summary>
        public ICommand AddUserCommand { get; set; }
        public ICommand EditUserCommand { get; set; }
        public ICommand SelectUserCommand { get; set; }
        public ICommand DeleteUserCommand { get; set; }
        public ICommand ExportUsersCommand { get; set; }
        public ICommand ImportUsersCommand { get; set; }
        public ICommand AddFaceImagesCommand { get; set; }
        public ICommand AddFaceImagesFromHistoryCommand { get; set; }
        public ICommand DeleteBiometricImagesCommand { get; set; }
        public ICommand AddFingerImagesCommand { get; set; }
        public ICommand AddFingerImagesFromHistoryCommand { get; set; }
        public ICommand AddIrisImagesCommand { get; set; }
        public ICommand AddIrisImagesFromHistoryCommand { get; set; }
        public ICommand AddLicensePlateCommand { get; set; }
        public ICommand AddLicensePlateFromHistoryCommand { get; set; }
        public ICommand EditLicensePlateCommand { get; set; }
        public ICommand AddPassCommand { get; set; }
        public ICommand AddPassFromHistoryCommand { get; set; }
        public ICommand EditPassCommand { get; set; }
        public ICommand DeletePassCommand { get; set; }
        public ICommand RefreshUsersCommand { get; set; }
        public ICommand UnLoadedCommand { get; set; }
        public ICommand LoadedCommand { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor of the UserManagement UserControlViewModel.
        /// </summary>
        /// <param name="regionManager"></param>
        /// <param name="eventAggregator"></param>
        public UserManagementUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            // The search box and grid are attached later by Loaded.
            searchTxtBox = null;
            dataGridUser = null;
            isStandalone = false;
            // One collection instance is kept for the lifetime of this object. LoadPersonsAsync
            // refills it in place instead of replacing it.
            personList = new ObservableCollection<Person>();
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
            var ctr = ContainerLocator.Container;
            clientInfo = ctr.Resolve<ClientInfo>();
            adminService = ctr.Resolve<INCheckAdminService>();
            // Person commands go to dialog-based handlers.
            this.AddUserCommand = new DelegateCommand(AddUser);
            this.EditUserCommand = new DelegateCommand(EditUser);
            this.SelectUserCommand = new DelegateCommand<Person>(this.SelectUser);
            this.DeleteUserCommand = new DelegateCommand(DeleteUser);
            this.AddFaceImagesCommand = new DelegateCommand(AddFaceImages);
            this.AddFingerImagesCommand = new DelegateCommand(AddFingerImages);
            this.AddIrisImagesCommand = new DelegateCommand(AddIrisImages);
            this.AddPassCommand = new DelegateCommand(AddPass);
            this.AddLicensePlateCommand = new DelegateCommand(AddLicensePlate);
            this.EditPassCommand = new DelegateCommand<PassAssignment>(this.EditPass);
            // Editing a license plate uses the same pass editor as editing a pass, because a plate
            // is stored as a pass assignment.
            this.EditLicensePlateCommand = new DelegateCommand<PassAssignment>(this.EditPass);
            this.AddFaceImagesFromHistoryCommand = new DelegateCommand(AddFaceImagesFromHistory);
            this.AddFingerImagesFromHistoryCommand = new DelegateCommand(AddFingerImagesFromHistory);
            this.AddIrisImagesFromHistoryCommand = new DelegateCommand(AddIrisImagesFromHistory);
            this.AddPassFromHistoryCommand = new DelegateCommand(AddPassFromHistory);
            this.AddLicensePlateFromHistoryCommand = new DelegateCommand(AddLicensePlateFromHistory);
            this.RefreshUsersCommand = new DelegateCommand(this.RefreshUsers);
            this.DeleteBiometricImagesCommand = new DelegateCommand<object>(this.DeleteBiometricImage);
            this.DeletePassCommand = new DelegateCommand<object>(this.DeletePass);
            this.UnLoadedCommand = new DelegateCommand(UnLoaded);
            this.LoadedCommand = new DelegateCommand<object>(Loaded);
            // Both collections must exist before RefreshUsers runs. Assigning ActivePerson can
            // reach ClearBiometricImages, and the pass refresh can clear CurrentPasses.
            this.CurrentBiometricImages =
                new ObservableCollection<KeyValuePair<AuthenticationData, Bitmap>>();
            this.CurrentPasses =
                new ObservableCollection<PassAssignment>();
            // RefreshUsers is async void and returns at its first await. The rest of the
            // constructor therefore runs before the person list has arrived.
            RefreshUsers();
            // This is true only when string.Compare reports the client's application name equal to
            // the surveillance application name.
            IsSurveillance = string.Compare(clientInfo.Application,
                ApplicationConfig.GetApplicationNameFor(ClientType.SURVEILLANCE)) == 0;
            // Standalone mode depends on the service type recorded in the registration settings.
            IsStandalone = ctr.Resolve<INCheckSettings>().Settings.RegistrationInfo.ServiceInfo
                .ServiceType == ServiceType.Standalone;
            // Delivering on the UI thread lets the handler change the bound observable collections
            // and properties directly.
            this.eventAggregator.GetEvent<NCheckDataServiceResponseEvent>()
                .Subscribe(AdminAPICallResponseReceived, ThreadOption.UIThread);
        }

        #endregion
        #region Destructor
        /// <summary>
        /// Destructor
        /// </summary>
        ~UserManagementUserControlViewModel()
        {
        }
        #endregion
        #region Methods
        /// <summary>
        /// OnLoad event handler
        /// </summary>
        private void Loaded(object view)
        {
            // Any failure while wiring the search box is caught here and ignored. The grid then
            // stays unfiltered.
            try
            {
                // The command parameter is expected to be the view itself, so its named child
                // controls can be looked up.
                UserControl control = view as UserControl;
                dataGridUser = control.FindName("dataGridUser") as DataGrid;
                // If either control is not found, the method returns early and no filter or text
                // handler is attached.
                if (dataGridUser == null)
                    return;
                searchTxtBox = control.FindName("searchTxtBox") as TextBox;
                if (searchTxtBox == null)
                    return;

                searchTxtBox.TextChanged += SearchTxtBox_TextChanged;

                // The filter is installed on the default view of the grid's items, so only people
                // for whom ItemFilter returns true are shown.
                ICollectionView groupsFiltered = CollectionViewSource.GetDefaultView(dataGridUser.Items);
                groupsFiltered.Filter = ItemFilter;
            

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// On each text change, the default collection view of the grid's item source is refreshed,
        /// so the rows are recomputed against the new search text.
        /// </summary>
        private void SearchTxtBox_TextChanged(object sender, RoutedEventArgs e)
        {
            CollectionViewSource.GetDefaultView(dataGridUser.ItemsSource).Refresh();
        }

        /// <summary>
        /// Stops listening for service responses once the view unloads. The constructor's Subscribe
        /// and this call are meant to come in pairs.
        /// </summary>
        private void UnLoaded()
        {
            this.eventAggregator.GetEvent<NCheckDataServiceResponseEvent>()
                .Unsubscribe(AdminAPICallResponseReceived);
        }

        /// <summary>
        /// Admin call back handler for action responses
        /// </summary>
        /// <param name="payload"> NCheckDataServicePayload </param>
        private async void AdminAPICallResponseReceived(NCheckDataServicePayload payload)
        {
            // The response is cast with "as". If the payload carries an unexpected response type,
            // the null result fails on first use and the failure is logged by the catch below.
            try
            {
                // A delete reply is handled only when it answers the last request this screen
                // published.
                if (payload.Operation == NCheckOperation.DELETE_USER &&
                    payload.Equals(currentPayload))
                {
                    var negResponse =
                        payload.Response as NCheckResponse<Person>;

                    if (negResponse.StatusCode == NCheckResponseStatus.SUCCESS)
                    {
                        // On a successful delete, the list is reloaded from the service before a
                        // new selection is made. This makes the first remaining person active, or
                        // none when the list is empty.
                        await LoadPersonsAsync();

                        if (PersonList.Count > 0)
                        {
                            ActivePerson = PersonList.FirstOrDefault();
                        }
                        else
                        {
                            ActivePerson = null;
                        }
                    }
                    else
                    {
                        Log.Error(negResponse.StatusDescription);
                    }
                }
                else if (payload.Operation == NCheckOperation.UPDATE_BIOMETRICS &&
                         payload.Equals(currentPayload))
                {
                    var updatePersonResponse =
                        payload.Response as NCheckResponse<Person>;
                    if (updatePersonResponse.StatusCode == NCheckResponseStatus.SUCCESS)
                    {
                        RefreshPersonDetails();
                    }
                    else
                    {
                        Log.Error(updatePersonResponse.StatusDescription);
                    }
                }
               
              
                else if (payload.Operation == NCheckOperation.DELETE_BIOMETRICS &&
                         payload.Equals(currentPayload))
                {
                    var updatePersonResponse =
                        payload.Response as NCheckResponse<Person>;
                    if (updatePersonResponse.StatusCode == NCheckResponseStatus.SUCCESS)
                    {
                        RefreshPersonDetails();
                    }
                    else
                    {
                        Log.Error(updatePersonResponse.StatusDescription);
                    }
                }
                else if (payload.Operation == NCheckOperation.GET_PASSASSIGNMENTS)
                {
                    var passListResponse = payload.Response as NCheckResponse<List<PassAssignment>>;
                    if (passListResponse.StatusCode == NCheckResponseStatus.SUCCESS &&
                        passListResponse.ReturnValue != null)
                    {
                        // The contents are cleared and refilled rather than the collection being
                        // replaced, so the bound instance stays the same.
                        this.CurrentPasses.Clear();
                        this.CurrentPasses.AddRange(passListResponse.ReturnValue);
                    }
                    else
                    {
                        Log.Error(passListResponse.StatusDescription);
                    }
                }
                else if (payload.Operation == NCheckOperation.GET_PERSON)
                {
                    var personExtendedResponse = payload.Response as NCheckResponse<Person>;
                    if (personExtendedResponse.StatusCode == NCheckResponseStatus.SUCCESS)
                    {
                        LoadBiometricImages(personExtendedResponse);
                        // Passes are fetched only after the person's details succeed, which makes
                        // the two lookups run in sequence.
                        RefreshPasses();
                    }
                    else
                    {
                        Log.Error($"Error while updating biometrics: {personExtendedResponse.StatusCode}");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Error in AdminAPICallResponseReceived");
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Get the person list
        /// </summary>
        /// <returns> NCheckResponse Person</returns>
        private NCheckResponse<List<Person>> GetPersonList()
        {
            // Asks the admin service for the people list using fixed arguments and returns the
            // response unchanged. LoadPersonsAsync calls this on a worker thread.
            var response = adminService.SearchPeople(0, -1, "", "employeecode", "");

            return response;
        }

        /// <summary>
        /// Select the person criteria by person id
        /// </summary>
        /// <param name="personId"></param>
        private void SelectPerson(long personId)
        {
            // Set the active person.
            if (personId < 0)
            {
                // A negative id means no preference: the first person in the list becomes active,
                // or none when the list is empty.
                if (PersonList.Count > 0)
                {
                    ActivePerson = PersonList.FirstOrDefault();
                }
                else
                {
                    ActivePerson = null;
                }
            }
            else
            {
                // If the id is not in the freshly loaded list, selection falls back to the first
                // person. For example, id 42 with a list of ids 7 and 9 selects person 7.
                var selectedPerson = PersonList.Where(x => x.PersonID == personId)
                    .FirstOrDefault();
                if (selectedPerson != null)
                    ActivePerson = selectedPerson;
                else
                {
                    if (PersonList.Count > 0)
                    {
                        ActivePerson = PersonList.FirstOrDefault();
                    }
                    else
                    {
                        ActivePerson = null;
                    }
                }
            }
        }

        /// <summary>
        /// Delete the biometric image
        /// </summary>
        /// <param name="obj"> selected biometric image</param>
        private void DeleteBiometricImage(object obj)
        {
            // The parameter is expected to be an entry of CurrentBiometricImages and is unboxed
            // into that pair type.
            var selectImg = (KeyValuePair<AuthenticationData, Bitmap>)obj;
            // An entry without an authentication record has nothing to delete on the service, so
            // it is ignored.
            if (selectImg.Key == null)
                return;
            var authenticationData = selectImg.Key;
            // publish the request
            currentPayload = new NCheckDataServicePayload
            {
                Operation = NCheckOperation.DELETE_BIOMETRICS,
                Request = authenticationData
            };
            // The list is not changed here. The DELETE_BIOMETRICS reply triggers the reload.
            this.eventAggregator.GetEvent<NCheckDataServiceRequestEvent>()
                .Publish(currentPayload);
        }

        /// <summary>
        /// Enroll biometric data for the active person
        /// </summary>
        /// <param name="bType">BiometricType</param>
        private async void EnrollBiometrics(BiometricType bType)
        {
            // The outer catch logs failures in showing the dialog. The inner catches below handle
            // service resolution and record building on their own.
            try
            {
                // A dialog-mode enrollment view is built for the requested modality.
                var biometricEnrollUserControlView =
                    new BiometricEnrollUserControl()
                    {
                        DataContext =
                            new BiometricEnrollUserControlViewModel(this.regionManager,
                                this.eventAggregator)
                            {
                                EnrollType = bType,
                                IsDialog = true
                            }
                    };


                // The closing handler runs as the dialog closes, before the result is returned
                // here. For an iris capture view model, it publishes its own update.
                var result = await DialogHost.Show(biometricEnrollUserControlView,
                    "RootDialog", IrisEnrollDialogClosing);

                // A result that is not a list of captured events gives null, and nothing else
                // happens.
                var rawData = result as List<EventIdData>;

                IBiometricMatchingService matchingService = null;
                // The matching service is resolved by name. If resolution fails, that is logged
                // and the captured data is discarded.
                try
                {
                    matchingService =
                        ContainerLocator.Container.Resolve<IBiometricMatchingService>(
                            "BiometricMatchingService");
                }
                catch (Exception ex)
                {
                    Log.Error("Biometric matching service not resolved");
                }

                if (rawData != null && matchingService != null)
                {
                    try
                    {
                        List<AuthenticationData> templateDataList =
                            new List<AuthenticationData>();
                        // Each captured event becomes a pending enrollment record.
                        foreach (EventIdData item in rawData)
                        {
                            AuthenticationData authenticationData = new AuthenticationData
                            {
                                Image = item.RawData,
                                Template = item.TemplateData,
                                Modality = (BiometricType)Enum.Parse(
                                    typeof(BiometricType), item.PeripheralType.ToString()),
                                Person = null,
                                PersonID = ActivePerson?.PersonID ?? 0,
                                Status = AuthenticationDataStatus.PENDING_ENROLLMENT
                            };
                            // Only records the matching service accepts are linked to the active
                            // person and queued. Rejected ones are logged and dropped.
                            if (matchingService.CanAssignAuthenticationData(authenticationData))
                            {
                                authenticationData.Person = ActivePerson;
                                templateDataList.Add(authenticationData);
                            }
                            else
                            {
                                Log.Error("Biometric enrollment failed ");
                            }
                        }

                        // Nothing is published when every capture was rejected.
                        if (templateDataList.Count > 0)
                        {
                            // The person id travels in the parameter map alongside the list of new
                            // records.
                            var payloadMap =
                                new Dictionary<string,
                                    object>
                                {
                                    { "personId", ActivePerson.PersonID }
                                };

                            currentPayload = new NCheckDataServicePayload
                            {
                                Operation = NCheckOperation.UPDATE_BIOMETRICS,
                                ParameterMap = payloadMap,
                                Request = templateDataList
                            };
                            // Storing the request in currentPayload lets the UPDATE_BIOMETRICS
                            // reply be recognised as this one.
                            this.eventAggregator.GetEvent<NCheckDataServiceRequestEvent>()
                                .Publish(currentPayload);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Dialog host iris images enrollment view closing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void IrisEnrollDialogClosing(object sender, DialogClosingEventArgs eventArgs)
        {
            try
            {
                // This handler acts only when the dialog closes with an iris capture view model as
                // its parameter. Other close parameters are ignored.
                if (eventArgs != null && eventArgs.Parameter != null)
                {
                    var viewModel = eventArgs.Parameter as IrisImagesEnrollUserControlViewModel;

                    if (viewModel != null)
                    {
                        // Capturing is stopped before the collected images are read.
                        viewModel.StopCapturing();
                        var temaplateData = viewModel.ImageTemaplateData;

                        List<AuthenticationData> authenticationDataDetails = new List<AuthenticationData>();

                        // Each captured image becomes one iris record. Its image is converted to
                        // bytes by ImageConverter, and the paired template is taken from the
                        // entry's value.
                        foreach (var data in temaplateData)
                        {
                            ImageConverter converter = new ImageConverter();

                            // A record with a template is marked as successfully enrolled. One
                            // without a template is left pending.
                            authenticationDataDetails.Add(new AuthenticationData
                            {
                                Image = (byte[])converter.ConvertTo(data.Key, typeof(byte[])),
                                Template = data.Value,
                                Modality = BiometricType.IRIS,
                                Person = ActivePerson,
                                PersonID = ActivePerson.PersonID,
                                Status = data.Value == null ? AuthenticationDataStatus.PENDING_ENROLLMENT : AuthenticationDataStatus.SUCCESS_ENROLLMENT
                            });
                        }

                        var payloadMap =
                            new Dictionary<string,
                                object>
                            { { "personId", ActivePerson.PersonID } };

                        // This replaces currentPayload, so only this update's reply will be
                        // matched afterwards.
                        currentPayload = new NCheckDataServicePayload
                        {
                            Operation = NCheckOperation.UPDATE_BIOMETRICS,
                            ParameterMap = payloadMap,
                            Request = authenticationDataDetails
                        };
                        this.eventAggregator.GetEvent<NCheckDataServiceRequestEvent>()
                            .Publish(currentPayload);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Expire the selected pass
        /// </summary>
        /// <param name="obj"></param>
        private void DeletePass(object obj)
        {
            // The parameter is expected to be a pass assignment from CurrentPasses.
            var passDetails = (PassAssignment)obj;
            if (passDetails == null)
                return;
            // A pass is expired rather than removed: its end is set to now. An open-ended or
            // future end is cut to now. For example, a pass ending yesterday is left untouched and
            // no request is sent.
            if (passDetails.ValidTo == null || passDetails.ValidTo > DateTime.Now)
            {
                passDetails.ValidTo = DateTime.Now;
                currentPayload = new NCheckDataServicePayload
                {
                    Operation = NCheckOperation.UPDATE_PASSASSIGNMENT,
                    Request = passDetails
                };

                // The pass-specific handler is subscribed before the request is published, so the
                // reply has a listener when it arrives.
                this.eventAggregator.GetEvent<NCheckDataServiceResponseEvent>()
                    .Subscribe(PassUpdateResponseReceived, ThreadOption.UIThread);
                this.eventAggregator.GetEvent<NCheckDataServiceRequestEvent>()
                    .Publish(currentPayload);
            }
        }

        /// <summary>
        /// Pass assignment update call back
        /// </summary>
        /// <param name="payload"></param>
        private void PassUpdateResponseReceived(NCheckDataServicePayload payload)
        {
            try
            {
                // Only the reply to the latest pass update is acted on.
                if (payload.Operation == NCheckOperation.UPDATE_PASSASSIGNMENT &&
                    payload.Equals(currentPayload))
                {
                    var person =
                        payload.Response as NCheckResponse<PassAssignment>;
                    if (person.StatusCode == NCheckResponseStatus.SUCCESS)
                    {
                        // On success, the pass list for the active person is re-requested, so the
                        // expired end date shows.
                        RefreshPasses();
                    }
                    else
                    {
                        Log.Error(person.StatusDescription);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void RefreshPasses()
        {
            try
            {
                // The request payload is local and is not stored in currentPayload, so it does not
                // disturb the matching of pending updates.
                if (ActivePerson != null)
                {
                    var payload = new NCheckDataServicePayload
                    {
                        Operation = NCheckOperation.GET_PASSASSIGNMENTS,
                        Request = ActivePerson.PersonID
                    };
                    this.eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(payload);
                }
                else
                {
                    // With no active person there is nothing to fetch, so the list is cleared
                    // locally.
                    CurrentPasses.Clear();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// On Navigated to.
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            //Do nothing
        }

        /// <summary>
        /// Is navigation target.
        /// </summary>
        /// <param name="navigationContext"></param>
        /// <returns></returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets region navigation reuse this existing instance instead of
            // creating a new one.
            return true;
        }

        /// <summary>
        /// On Navigated from.
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Do nothing
        }
        #endregion
        #region Delegates

        /// <summary>
        /// On Add person edit window.
        /// </summary>
        private async void AddUser()
        {
            try
            {
                // A null person is passed to the user editor view model.
                var view = new NCheckStandalone.Views.UserUserControl()
                {
                    DataContext = new UserUserControlViewModel(this.regionManager, this.eventAggregator, null)
                };
                var result = await DialogHost.Show(view, "RootDialog", UserDialogClosing);

                // A null result is treated as a cancel. A result that is not a Person throws on
                // the cast and is logged.
                var person = (Person)result;
                if (person != null)
                {
                    // After a save, the list is reloaded and the saved person is reselected by id,
                    // so the new entry becomes active.
                    await LoadPersonsAsync();

                    SelectPerson(person.PersonID);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// On Add person close.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void UserDialogClosing(object sender, DialogClosingEventArgs eventArgs)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Edit person
        /// </summary>
        private async void EditUser()
        {
            try
            {
                // Same flow as AddUser, except the editor receives the active person.
                var view = new NCheckStandalone.Views.UserUserControl()
                {
                    DataContext = new UserUserControlViewModel(this.regionManager, this.eventAggregator,
                        ActivePerson)
                };
                var result = await DialogHost.Show(view, "RootDialog", UserDialogClosing);

                var person = (Person)result;
                if (person != null)
                {
                    await LoadPersonsAsync();

                    SelectPerson(person.PersonID);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Get the selected person passes and biometric details
        /// </summary>
        /// <param name="obj"> selected person</param>
        private void SelectUser(Person obj)
        {
            try
            {
                // The command parameter is not used. The request is built from ActivePerson and
                // only when a person is active.
                if (ActivePerson != null)
                {
                    // The GET_PERSON request is stored in currentPayload. The GET_PERSON reply
                    // branch does not check it.
                    currentPayload = new NCheckDataServicePayload
                    {
                        Operation = NCheckOperation.GET_PERSON,
                        Request = ActivePerson.PersonID
                    };

                    this.eventAggregator.GetEvent<NCheckDataServiceRequestEvent>()
                        .Publish(currentPayload);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Delete person details from db
        /// </summary>
        private async void DeleteUser()
        {
            try
            {
                var message = Resource.DeleteUserConfirm_Str;

                ConfirmationMessageUsrControl view = new ConfirmationMessageUsrControl
                {
                    DataContext = new ConfirmationMessageUsrControlViewModel(message)
                };
                // Any non-null dialog result counts as confirmation. A null result cancels the
                // delete.
                var result = await DialogHost.Show(view, "RootDialog");
                if (result != null)
                {
                    // Removal and reselection happen only when the DELETE_USER reply arrives.
                    currentPayload = new NCheckDataServicePayload
                    {
                        Operation = NCheckOperation.DELETE_USER,
                        Request = ActivePerson.PersonID
                    };
                    this.eventAggregator.GetEvent<NCheckDataServiceRequestEvent>()
                        .Publish(currentPayload);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// The three enroll commands differ only in the modality passed to EnrollBiometrics.
        /// </summary>
        private void AddFaceImages() => EnrollBiometrics(BiometricType.FACE);
        private void AddFingerImages() => EnrollBiometrics(BiometricType.FINGER);
        private void AddIrisImages() => EnrollBiometrics(BiometricType.IRIS);

        /// <summary>
        /// Add face images from history
        /// </summary>
        private void AddFaceImagesFromHistory()
        {
            // Each history command restricts the history dialog to the listed peripheral types.
            AddFromHistory(new List<PeripheralType?>() { PeripheralType.FACE });
        }

        /// <summary>
        /// Add fingerprint images from history
        /// </summary>
        private void AddFingerImagesFromHistory()
        {
            AddFromHistory(new List<PeripheralType?>() { PeripheralType.FINGER });
        }

        /// <summary>
        /// Add iris images from history
        /// </summary>
        private void AddIrisImagesFromHistory()
        {
            AddFromHistory(new List<PeripheralType?>() { PeripheralType.IRIS });
        }

        /// <summary>
        /// Add pass data from history
        /// </summary>
        private void AddPassFromHistory()
        {
            // Pass identifiers can come from any of three peripheral types, so all three are
            // offered.
            AddFromHistory(new List<PeripheralType?>()
            {
                PeripheralType.RFID,
                PeripheralType.USER_ID,
                PeripheralType.BARCODE
            });
        }

        /// <summary>
        /// Add license plates from history
        /// </summary>
        private void AddLicensePlateFromHistory()
        {
            AddFromHistory(new List<PeripheralType?>()
            {
                PeripheralType.LICENSE_PLATE
            });
        }

        #endregion

        #region Functions

        /// <summary>
        /// Shows a person when the search text occurs anywhere in their full name, ignoring case.
        /// For example, "lee" matches "Ana Lee". Empty text matches everyone, because IndexOf of an
        /// empty string returns 0.
        /// </summary>
        private bool ItemFilter(object obj)
        {
            Person emp = obj as Person;

            if ((emp.FullName.IndexOf(searchTxtBox.Text, StringComparison.OrdinalIgnoreCase) != -1))
            {
                return true;
            }
            else
                return false;
        }

        private void AddLicensePlate()
        {
            // Without an active person there is no one to attach a plate to.
            if (ActivePerson == null) return;
            // A new pass assignment with a single license-plate identifier is opened in the pass
            // editor. The editor and the refresh afterwards are the same as for editing.
            EditPass(new PassAssignment()
            {
                PersonId = ActivePerson.PersonID,
                Pass = new Pass()
                {
                    PassIdData = new List<PassIdData>()
                    {
                        new PassIdData()
                        {
                            PassIdType = PeripheralType.LICENSE_PLATE
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Opens the dialog for assigning previously captured, unassigned identification data to
        /// the active person. The modality list sets which peripheral types are offered.
        /// </summary>
        private async void AddFromHistory(List<PeripheralType?> modality = null)
        {
            try
            {
                var userControlView =
                    new AddUnidentifiedIdDataUserControl()
                    {
                        DataContext =
                            new AddUnidentifiedIdDataUserControlViewModel(this.regionManager,
                                this.eventAggregator, ActivePerson, false)
                            {
                                Modality = modality
                            }
                    };


                // As with the user dialogs, a Person result means data was assigned. The list is
                // reloaded and that person is reselected.
                var result = await DialogHost.Show(userControlView,
                    "RootDialog", AddFromHistoryDialogClosing);

                var person = (Person)result;
                if (person != null)
                {
                    await LoadPersonsAsync();

                    SelectPerson(person.PersonID);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Dialog host person closing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void AddFromHistoryDialogClosing(object sender, DialogClosingEventArgs eventArgs)
        {
        }

        /// <summary>
        /// Shows the pass editor for the given assignment with the active person attached.
        /// </summary>
        private async void EditPass(PassAssignment passAssignment)
        {
            try
            {
                var view = new PassUserControl()
                {
                    DataContext = new PassUserControlViewModel(eventAggregator, passAssignment)
                    {
                        Person = ActivePerson
                    }
                };

                // The dialog result is not examined. The passes are re-requested after every
                // close, whether the edit was saved or cancelled.
                var result = await DialogHost.Show(view, "RootDialog", UserDialogClosing);
                if (ActivePerson != null)
                {
                    RefreshPasses();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Add a new pass for the active person
        /// </summary>
        private void AddPass()
        {
            // New passes need an owner, so nothing opens without an active person.
            if (ActivePerson == null) return;
            // The new pass starts with one empty identifier per type (barcode, RFID and user id)
            // for the editor to fill in.
            EditPass(new PassAssignment()
            {
                PersonId = ActivePerson.PersonID,
                Pass = new Pass()
                {
                    PassIdData = new List<PassIdData>()
                    {
                        new PassIdData()
                        {
                            PassIdType = PeripheralType.BARCODE,
                            Data = String.Empty
                        },
                        new PassIdData()
                        {
                            PassIdType = PeripheralType.RFID,
                            Data = String.Empty
                        },
                        new PassIdData()
                        {
                            PassIdType = PeripheralType.USER_ID,
                            Data = String.Empty
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Sets IsBusy while the list loads. The same collection is refilled on success; on failure
        /// the old contents are kept.
        /// </summary>
        private async Task LoadPersonsAsync()
        {
            IsBusy = true;

            try
            {
                NCheckResponse<List<Person>> ret = new NCheckResponse<List<Person>>();
                // The service call runs on the thread pool so the UI thread stays free. Its result
                // is passed out through the captured local and read only after the await.
                var task =
                    Task.Run(() =>
                    {
                        ret = GetPersonList();
                    });

                await task;

                // On success, the existing contents are replaced with people not flagged as
                // deleted. For example, five returned people with two flagged gives three entries.
                if (ret.StatusCode == NCheckResponseStatus.SUCCESS)
                {
                    PersonList.Clear();
                    var activePeople =
                        ret.ReturnValue.Where(x => x.IsDeleted == false).ToList();
                    this.PersonList.AddRange(activePeople);
                }
                else
                {
                    Log.Error(ret.StatusDescription);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            // Placed after the try/catch so the busy flag is cleared even when loading fails.
            IsBusy = false;
        }

        /// <summary>
        /// Refresh the person data
        /// </summary>
        private async void RefreshUsers()
        {
            // After reloading, the first person becomes active, or none when the list is empty.
            // That assignment starts the detail and pass requests.
            await LoadPersonsAsync();

            // Set the active person.
            if (PersonList.Count > 0)
            {
                ActivePerson = PersonList.FirstOrDefault();
            }
            else
            {
                ActivePerson = null;
            }
        }

        /// <summary>
        /// Bitmaps hold unmanaged GDI+ resources, so each one is disposed before the entries are
        /// dropped.
        /// </summary>
        private void ClearBiometricImages()
        {
            foreach (var kn in CurrentBiometricImages)
            {
                if (kn.Value != null)
                {
                    kn.Value.Dispose();
                }
            }
            CurrentBiometricImages.Clear();
        }

        private void LoadBiometricImages(NCheckResponse<Person> p)
        {
            var person = p.ReturnValue;
            // Images are replaced only for a successful reply that carries a person with
            // authentication data. Otherwise the current images stay.
            if (p.StatusCode == NCheckResponseStatus.SUCCESS && person != null && person.AuthenticationData != null)
            {
                CurrentBiometricImages.Clear();
                foreach (var kn in person.AuthenticationData)
                {
                    try
                    {
                        Bitmap btimg = null;
                        // Entries without image bytes are still listed, with a null bitmap.
                        if (kn.Image != null)
                        {
                            using (MemoryStream ms = new MemoryStream(kn.Image))
                            {
                                // The decoded image is copied into a standalone Bitmap so the
                                // stream and the temporary image can be disposed.
                                using (var streamImage = Image.FromStream(ms)) btimg = new Bitmap(streamImage);
                                //We no longer need the image bytes, the bitmap is what we want
                                kn.Image = null;
                            }
                        }
                        // If decoding throws, this line is skipped. The entry is left out and the
                        // loop continues with the next record.
                        CurrentBiometricImages.Add(new KeyValuePair<AuthenticationData, Bitmap>(kn, btimg));
                    }
                    catch (Exception ex1)
                    {
                    }
                }
            }
        }

        private void RefreshPersonDetails()
        {
            try
            {
                // The GET_PERSON payload here is local and is not stored in currentPayload. Its
                // reply still reaches the GET_PERSON branch, which accepts it without matching.
                if (ActivePerson != null)
                {
                    var payload = new NCheckDataServicePayload
                    {
                        Operation = NCheckOperation.GET_PERSON,
                        Request = ActivePerson.PersonID
                    };
                    this.eventAggregator.GetEvent<NCheckDataServiceRequestEvent>()
                        .Publish(payload);
                }
                else
                {
                    // When no person is active, the shown images are disposed and cleared locally
                    // instead of being fetched.
                    ClearBiometricImages();
                }
            }

            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
        #endregion
    }
}

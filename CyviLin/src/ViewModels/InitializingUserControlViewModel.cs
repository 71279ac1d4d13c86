/*
 * Runs the startup sequence shown while the application initializes. On navigation, Init runs on a
 * worker task and steps through registration and license checks. Where needed it prepares a local
 * database, then reports the outcome through ServiceModeChangedEvent and NCheckStateChangedEvent.
 * Bindable properties carry progress and errors to the view, and SimulateAction shows each step
 * for one second until IsApplicationInitialized is set. A database that cannot be created or
 * opened without a key triggers a key dialog on the UI thread, whose closing handler publishes
 * CHECK_REGISTRATION. A failure caught in Init sets ConnectionError, which enables RetryCommand to
 * run Init again.
 */
using Common.UI.EventAggregators;
using MaterialDesignThemes.Wpf;
using NCheck.Core;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Util.URLUtils;
using NCheckDatabase.Utils;
using NCheckStandalone.Views;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace CyviLin.ViewModels
{
    public class InitializingUserControlViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// One logger named after the declaring type, shared by every instance.
        /// </summary>
        private static readonly ILogger logger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        private readonly IRegionManager _regionManager;
        /// <summary>
        /// Its Application value chooses the displayed client name here and, in Init, whether a
        /// local database is prepared.
        /// </summary>
        private ClientInfo _clientInfo;
        private readonly ILicensingService _licensingService;
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Cleared at the start of each Init pass and set only by Init's catch block; RetryCommand
        /// is enabled only while it is true.
        /// </summary>
        private bool _connectionError;
        private bool _isInitialized;
        private bool _isBusy;
        private bool _hasError;
        private string _statusMessage, _errorMessage, _clientName;

        public bool ConnectionError { get => _connectionError; set => SetProperty(ref _connectionError, value); }
        public bool IsApplicationInitialized { get => _isInitialized; set => SetProperty(ref _isInitialized, value); }
        public bool IsBusy { get => _isBusy; set => SetProperty(ref _isBusy, value); }
        public bool HasError { get => _hasError; set => SetProperty(ref _hasError, value); }
        public string StatusMsg { get => _statusMessage; set => SetProperty(ref _statusMessage, value); }
        public string ErrorMsg { get => _errorMessage; set => SetProperty(ref _errorMessage, value); }
        public string ClientName { get => _clientName; set => SetProperty(ref _clientName, value); }
        public ICommand RetryCommand { get; set; }


        public InitializingUserControlViewModel(
           IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            logger.Info("Starting Application");
            StatusMsg = Resource.Initializing_Str;

            var container = ContainerLocator.Container;
            _regionManager = regionManager;
            _clientInfo = container.Resolve<ClientInfo>();
            _licensingService = container.Resolve<ILicensingService>();

            // ObservesProperty re-evaluates RetryCondition whenever ConnectionError raises
            // PropertyChanged, so the command enables itself after a failure.
            RetryCommand = new DelegateCommand(Retry, RetryCondition)
                .ObservesProperty(() => ConnectionError);

            _eventAggregator = eventAggregator;

            IsApplicationInitialized = false;


            // The surveillance application gets its own label; any other application is labeled
            // lite or standard by whether the license is free.
            if (string.Compare(_clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.SURVEILLANCE)) == 0)
                ClientName = string.Format(Resource.NCheckSurveillanceStandard_Str, Resource.ProductNameShort_Str);
            else
                ClientName = _licensingService.IsFree() ?
                    string.Format(Resource.NCheckLite_Str, Resource.ProductNameShort_Str) : string.Format(Resource.NCheckStandard_Str, Resource.ProductNameShort_Str);
            var pVer = Resource.Version_Str + " " + _clientInfo.AppVersion.Major + "." + _clientInfo.AppVersion.Minor + "." + _clientInfo.AppVersion.Build + "." + _clientInfo.AppVersion.MinorRevision;

            logger.Info(pVer);

        }

        /// <summary>
        /// Returning true lets Prism reuse this instance, and resetting StatusMsg makes a reused
        /// view start from the initializing text.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            StatusMsg = Resource.Initializing_Str;
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Clears the error state so a later visit does not show a stale message.
            HasError = false;
            ErrorMsg = "";
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            try
            {
               // Init runs off the UI thread because SimulateAction sleeps; the task is not
               // awaited, so this catch sees only failures in scheduling it, while Init handles
               // its own exceptions.
               Task.Run(Init);
            } catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        private void Init()
        {
            logger.Info("Checking registration");
            // Keeps a retry from starting a second pass while one is running; the finally block
            // clears the flag on every exit.
            if (IsBusy)
                return;
            IsBusy = true;
            ConnectionError = false;
            HasError = false;

            SimulateAction(Resource.CheckingRegistration_Str);

            try
            {
                var appSettings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
                logger.Info("Obtaining Licenses");
                SimulateAction(Resource.ObtainingLicenses_Str);

                // No service info means the client has no server registration: service mode goes
                // off, CONTINUE_ATTENDANCE is published and IsApplicationInitialized stays false.
                if (appSettings.RegistrationInfo?.ServiceInfo == null)
                {
                    logger.Info("Client not registered with a server");
                    _eventAggregator.GetEvent<ServiceModeChangedEvent>().Publish(false);
                    _eventAggregator.GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.CONTINUE_ATTENDANCE);
                    return;
                }
                logger.Info("Registration with server found");
                _eventAggregator.GetEvent<ServiceModeChangedEvent>().Publish(true);


                logger.Info("Checking server compatibility");
                // A free license never prepares a database. A standalone registration falls back
                // to CONTINUE_ATTENDANCE with service mode off; any other service type gets
                // START_ATTENDANCE. Both cases mark the application initialized.
                if (_licensingService.IsFree())
                {
                    if (appSettings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.Standalone) //Standalone
                    {
                        logger.Info("Lite client does not support standalone");
                        _eventAggregator.GetEvent<ServiceModeChangedEvent>().Publish(false);
                        _eventAggregator.GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.CONTINUE_ATTENDANCE);
                    }
                    else
                    {
                        _eventAggregator.GetEvent<ServiceModeChangedEvent>().Publish(true);
                        _eventAggregator.GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.START_ATTENDANCE);
                    }


                    IsApplicationInitialized = true;
                    return;
                }
                else
                {
                    // Only the Correspondent and surveillance applications prepare a local
                    // database; other paid applications go straight to START_ATTENDANCE.
                    if (_clientInfo.Application == ApplicationConfig.GetApplicationNameFor(ClientType.Correspondent) ||
                        _clientInfo.Application == ApplicationConfig.GetApplicationNameFor(ClientType.SURVEILLANCE))
                    {
                        // Standalone registrations use the standalone path and every other service
                        // type the offline path; the same path is later passed to CanOpen and to
                        // the key dialog.
                        var dbPath =  
                            appSettings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.Standalone?
                            DbHelper.GetStandaloneDbPath(_clientInfo, appSettings) : //Standalone
                            DbHelper.GetOfflineDbPath(_clientInfo, appSettings); 

                        logger.Info("Checking service type");

                        if (appSettings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.Standalone) //Standalone
                        {
                            logger.Info("Continuing with standalone configuration");

                            logger.Info("Preparing Database");
                            SimulateAction(Resource.PreparingDatabase_Str);

                            // A false result sets the different-key error but does not return; the
                            // check after both branches decides whether a key prompt is needed.
                            if (!NCheckDatabase.Utils.DBUtils.TryCreateStandaloneDatabase(dbPath))
                            {
                                StatusMsg = "";
                                ErrorMsg = Resource.DatabaseDifferentKeyErrorMessage_Str;
                                HasError = true;
                                logger.Error("Error when migrating database");
                            }
                            else
                            {
                                // Records the successful standalone setup and writes the settings
                                // back through the settings service.
                                appSettings.IsRegisteredStandaloneBefore = true;
                                ContainerLocator.Container.Resolve<INCheckSettings>().Settings = appSettings;
                            }
                        }
                        else {
                            logger.Info("Continuing with non-standalone configuration");
                            logger.Info("Preparing Database");
                            SimulateAction(Resource.PreparingDatabase_Str);


                            if (!NCheckDatabase.Utils.DBUtils.TryCreateOnpremisesOfflineDatabase(dbPath))
                            {
                                StatusMsg = "";
                                ErrorMsg = Resource.DatabaseDifferentKeyErrorMessage_Str;
                                HasError = true;
                                logger.Error("Error when migrating database");
                            }
                        }

                        // CanOpen with a null key tests whether the file opens without one. If it
                        // does not, the user is asked for a key and Init returns with
                        // IsApplicationInitialized still false. If it does open, execution
                        // continues to START_ATTENDANCE with the error message still set.
                        if (HasError && DBUtils.CanOpen(dbPath, null) == false)
                        {
                            AskEncryptionKey(dbPath);
                            return;
                        }

                        _eventAggregator.GetEvent<ServiceModeChangedEvent>().Publish(true);
                    }
                    else
                    {
                        logger.Info("Checking service type");
                        logger.Info("Continuing with non-standalone configuration");
                    }
                    // Reached by both database branches when no key prompt was needed, and by paid
                    // applications of other types.
                    _eventAggregator.GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.START_ATTENDANCE);
                    IsApplicationInitialized = true;

                    return;
                }


            } catch (Exception ex)
            {
                // Any exception reaching here sets ConnectionError, which enables RetryCommand,
                // and shows the exception message.
                logger.Error(ex);
                ErrorMsg = ex.Message;
                HasError = true;
                ConnectionError = true;
            } finally {
                // Runs on every exit, including the early returns, so a retry or later navigation
                // can start Init again.
                IsBusy = false;
            }

            // Reached only after the catch block, since every successful path returns earlier; it
            // shows this text for one second while the application is not initialized.
            SimulateAction("Initializing error");

        }

        // the key dialog on the UI thread (apart from Init, whose checks then run where WPF cannot load)
        private void AskEncryptionKey(string dbPath)
        {
            // Init calls this from a worker thread, and WPF controls must be created on the UI
            // thread, so the dialog is queued to the dispatcher.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                EnterEncryptionKeyAsync(dbPath);
            });
        }

        private async void EnterEncryptionKeyAsync(string dbPath)
        {
            try
            {
                // Awaiting inside async void leaves no caller to observe failures, so they are
                // logged here. "RootDialog" must match the identifier of a DialogHost in the
                // window.
                await DialogHost.Show(new DatabaseEncyptionKeyUserControl()
                {
                    DataContext = new NCheckStandalone.ViewModels.DatabaseEncyptionKeyUserControlViewModel()
                    {
                        DBPath = dbPath
                    }
                }, "RootDialog", DialogClosingEventHandler);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        private void DialogClosingEventHandler(object sender, DialogClosingEventArgs eventArgs)
        {
            
            try
            {
                // Acts only on a confirmed close whose parameter is the key dialog's view model. A
                // cancelled close or any other parameter falls through to the publish below.
                if (eventArgs.IsCancelled == false && eventArgs.Parameter is NCheckStandalone.ViewModels.DatabaseEncyptionKeyUserControlViewModel)
                {
                    var data = (NCheckStandalone.ViewModels.DatabaseEncyptionKeyUserControlViewModel) eventArgs.Parameter;

                    if (data.DiscardUnknownDB)
                    {
                        // Deleting the unreadable database lets the restarted registration check
                        // create a new one.
                        File.Delete(data.DBPath);
                    }
                    else
                    {
                       
                        // An empty key or path does nothing here and still leads to the publish
                        // below.
                        if (string.IsNullOrEmpty(data.Pwd) == false && string.IsNullOrEmpty(data.DBPath) == false)
                        {
                            if (DBUtils.CanOpen(data.DBPath, data.Pwd) == true)
                            {
                                // A key that opens the file is handed to EncryptUtils for the
                                // database at that path.
                                EncryptUtils.TryCreateDbKey(data.DBPath, data.Pwd);
                            }
                            else
                            {
                                // A key that does not open the file keeps the dialog open and
                                // skips the publish, so the user can try again.
                                eventArgs.Cancel();
                                return;
                            }
                        }
                    }
                }

            } catch (Exception ex)
            {
                logger.Error(ex);
            }

            // Every close that is not rejected above, including one after a logged exception,
            // publishes CHECK_REGISTRATION so the startup checks run again.
            _eventAggregator.GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.CHECK_REGISTRATION);

        }


        private void SimulateAction(string statusMessage)
        {
            // Once the application is marked initialized, status updates and the one-second pause
            // are both skipped. The pause blocks the calling thread, which is a worker thread in
            // every use shown.
            if (IsApplicationInitialized == false)
            {
                StatusMsg = statusMessage;
                Thread.Sleep(1000);
            }
        }

        private bool RetryCondition()
        {
            // Retry is allowed only after Init has caught an exception.
            return ConnectionError;
        }

        private async void Retry()
        {
            // DelegateCommand takes an Action, hence async void. Init goes to the thread pool so
            // its sleeps do not freeze the UI.
            await Task.Run(Init);
        }
    }
}

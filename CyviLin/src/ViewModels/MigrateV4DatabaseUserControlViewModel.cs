/*
 * View model for a wizard step that copies data from an earlier database into a new standalone
 * one. Navigating here can supply a "filePath" parameter that overrides the default source path,
 * and then a background task creates the standalone database and publishes a migrate request
 * carrying that path. The reply comes back through the event aggregator on the UI thread. Only the
 * reply equal to the stored request payload is handled: it sets the status and error texts and
 * clears IsBusy. A successful reply, Skip and Back each publish a migration-state event instead of
 * navigating themselves.
 */
using Common.UI.EventAggregators;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using URLUtils = NCheck.Core.Util.URLUtils;
using NCheckDatabase.Utils;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;

namespace CyviLin.ViewModels
{
    public class MigrateV4DatabaseUserControlViewModel : BindableBase, INavigationAware
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region properties

        private IRegionManager _regionManager;
        private IEventAggregator _eventAggregator;
        private Settings _sett;
        private ClientInfo _clientInfo;
        /// <summary>
        /// Source database path sent as the request. The constructor sets a default, and
        /// OnNavigatedTo replaces it when a parameter is given.
        /// </summary>
        private string _filePath;
        /// <summary>
        /// The request most recently published, kept so that replies meant for other requests on
        /// the shared response event can be told apart and ignored.
        /// </summary>
        private NCheckDataServicePayload _payload;

        public ICommand BackCommand { get; set; }
        public ICommand SkipCommand { get; set; }

        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }

        private bool _hasError;
        public bool HasError
        {
            get { return _hasError; }
            set { SetProperty(ref _hasError, value); }
        }

        private string _errorMessage;
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { SetProperty(ref _errorMessage, value); }
        }

        private string _importStatus;
        public string ImportStatus
        {
            get { return _importStatus; }
            set { SetProperty(ref _importStatus, value); }
        }

        #endregion

        #region constructor

        public MigrateV4DatabaseUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            IContainerProvider containerProvider = ContainerLocator.Container;

            _regionManager = regionManager;
            _eventAggregator = eventAggregator;

            _sett = containerProvider.Resolve<INCheckSettings>().Settings;

            _clientInfo = containerProvider.Resolve<ClientInfo>();

            // Default path is built as
            // CommonApplicationData\<APPLICATION_NAME>\NCheckServer\NCheckDb.db.
            var commonPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            commonPath = Path.Combine(commonPath, URLUtils.ApplicationConfig.APPLICATION_NAME);

            commonPath = Path.Combine(commonPath, "NCheckServer");

            commonPath = Path.Combine(commonPath, "NCheckDb.db");

            _filePath = commonPath;

            BackCommand = new DelegateCommand(Back);
            SkipCommand = new DelegateCommand(Skip);

            HasError = false;
            ErrorMessage = "";

            // ThreadOption.UIThread delivers replies on the UI thread, so the bound properties set
            // in the handler change there.
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Subscribe(NCheckServiceResponseReceived, ThreadOption.UIThread);
        }

        #endregion

        #region methods

        private void NCheckServiceResponseReceived(NCheckDataServicePayload payload)
        {
            try
            {
                // Both checks must pass: the operation must be a migration, and the payload must
                // equal the one this instance sent. Any other reply falls through with no effect.
                if ((NCheckOperation.MIGRATE_DB_FROM_PREVIOUS_VERSION == payload.Operation) && payload.Equals(_payload))
                {
                    // The finally below clears IsBusy whatever the outcome, so a later navigation
                    // can start a new migration.
                    try
                    {
                        // With "as", a Response of another type yields null. Reading StatusCode
                        // then throws, and the catch below reports the generic failure.
                        var response = payload.Response as NCheckResponse<ClientResponseCode>;

                        if (response.StatusCode == NCheckResponseStatus.SUCCESS)
                        {
                            ImportStatus = "Success";
                            var p = new NavigationParameters();
                            _eventAggregator
                                .GetEvent<NCheckV4DatabaseMigrationStateChangedEvent>()
                                .Publish(new NCheckV4DatabaseMigrateData { MigrationState = NCheckV4DatabaseMigrationState.MIGRATION_DONE, Data = p });
                        }
                        else
                        {
                            HasError = true;

                            ImportStatus = "Failed";

                            // Each known failure code maps to its own message.
                            // DATABASE_ACCESS_DENIED shares the same text as unknown codes.
                            if (response.ReturnValue == ClientResponseCode.DATABASE_NOT_FOUND)
                            {
                                ErrorMessage = "Cannot access the database specified";
                            }
                            else if (response.ReturnValue == ClientResponseCode.DATABASE_CORRUPTED)
                            {
                                ErrorMessage = "Database is corrupted";
                            }
                            else if (response.ReturnValue == ClientResponseCode.DATABASE_IN_USED)
                            {
                                ErrorMessage = "Cannot access the database. May be it is used by another process.";
                            }
                            else if (response.ReturnValue == ClientResponseCode.DATABASE_LOCKED)
                            {
                                ErrorMessage = "Cannot access the database. It may be locked";
                            }
                            else if (response.ReturnValue == ClientResponseCode.DATABASE_ACCESS_DENIED)
                            {
                                ErrorMessage = "Failed to migrate data from previous version";
                            }
                            else
                            {
                                ErrorMessage = "Failed to migrate data from previous version";
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        HasError = true;

                        ImportStatus = "Failed";

                        ErrorMessage = "Failed to migrate data from previous version";

                        _logger.Error(ex);
                    }
                    finally { IsBusy = false; }
                }
            }
            catch (Exception ex)
            {
                // This outer catch only logs. It does not touch IsBusy, HasError or the status
                // text.
                _logger.Error("Error in AdminAPICallResponseReceived");
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Marks the migration done right away, without sending a request or waiting for any reply.
        /// </summary>
        private void Skip()
        {
            var p = new NavigationParameters();
            _eventAggregator
                .GetEvent<NCheckV4DatabaseMigrationStateChangedEvent>()
                .Publish(new NCheckV4DatabaseMigrateData { MigrationState = NCheckV4DatabaseMigrationState.MIGRATION_DONE, Data = p });
        }

        /// <summary>
        /// Sends the wizard back to the START_MIGRATION state rather than navigating through the
        /// region manager.
        /// </summary>
        private void Back()
        {
            var p = new NavigationParameters();
            _eventAggregator
                .GetEvent<NCheckV4DatabaseMigrationStateChangedEvent>()
                .Publish(new NCheckV4DatabaseMigrateData { MigrationState = NCheckV4DatabaseMigrationState.START_MIGRATION, Data = p });
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // When the parameter is missing this is null, and the path already held is kept.
            var filePath = navigationContext.Parameters["filePath"];

            if (filePath != null)
            {
                _filePath = filePath.ToString();
            }

            // Runs the migration on the thread pool so navigation returns at once. MigrateData
            // catches its own exceptions, so the discarded task is not expected to fault.
            _ = Task.Run(() =>
            {
                MigrateData();
            });
        }

        private void MigrateData()
        {
            // Prevents a second navigation from starting another migration while a request is
            // still waiting for its reply.
            if (IsBusy) return;

            IsBusy = true;

            HasError = false;
            ErrorMessage = "";
            ImportStatus = "Importing...";

            try
            {
                // The standalone database must be created before the request is sent. Its location
                // comes from the client info and settings, not from _filePath.
                var success = DBUtils.TryCreateStandaloneDatabase(DbHelper.GetStandaloneDbPath(_clientInfo, _sett));

                if (success)
                {
                    _payload = new NCheckDataServicePayload
                    {
                        Operation = NCheckOperation.MIGRATE_DB_FROM_PREVIOUS_VERSION,
                        Request = _filePath
                    };

                    // IsBusy stays true after this. Only the matching reply clears it.
                    _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(_payload);
                }
                else
                {
                    // No request was sent, so no reply will arrive; IsBusy has to be cleared here.
                    IsBusy = false;

                    HasError = true;

                    ImportStatus = "Failed";

                    _logger.Error("Failed to migrate database from previous version");

                    ErrorMessage = "Failed to migrate database from previous version";
                }
            }
            catch (Exception ex)
            {
                // Same cleanup as the failed-creation branch, because an exception here also means
                // no request went out.
                IsBusy = false;

                HasError = true;

                ImportStatus = "Failed";

                _logger.Error(ex);
                _logger.Error("Failed to migrate database from previous version");

                ErrorMessage = "Failed to migrate database from previous version";
            }
        }

        /// <summary>
        /// Returning true makes Prism reuse this instance, so OnNavigatedTo can run several times
        /// on the same object. The IsBusy guard in MigrateData covers that case.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Nothing is released here. The response subscription made in the constructor stays in
        /// place.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        #endregion
    }
}

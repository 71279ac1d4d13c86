/*
 * Backs the administrator screen: it opens the backup, restore, import, export and re-extraction
 * dialogs on the "RootDialog" host, changes the admin and database passwords, and loads audit
 * logs. Audit logs are fetched asynchronously. RefreshAuditLogs stores a request payload in
 * _payload and publishes it on the event aggregator, and AdminAPICallResponseReceived handles only
 * a response equal to that payload, filling AuditLogViews on the UI thread. Any change to
 * StartDate, EndDate or SelectedAuditAction sends a new request. The two
 * PasswordChangeUserControlViewModel children are created once and reset by OnInitController,
 * which runs at construction, on navigation and after each successful password change.
 */
using MaterialDesignThemes.Wpf;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Util;
using NCheckDatabase.Utils;
using NCheckStandalone.Views;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Automation;
using Common.UI.EventAggregators;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using System.Windows.Input;
using System.Windows.Threading;
using static NCheck.Core.Util.DeviceSettingsUtils;
using Prism.Ioc;

namespace NCheckStandalone.ViewModels
{
	public class AdministratorUserControlViewModel : BindableBase, INavigationAware
	{
		#region Constructor

		private readonly IRegionManager _regionManager;
		private INCheckAdminService _nCheckAdminSrv;
		private readonly ClientInfo _clientInfo;
		private IEventAggregator _eventAggregator;
		private Settings _settings;
		private static readonly ILogger _logger = LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		public AdministratorUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
		{
			_logger.Info("AdministratorUserControlViewModel");
			var container = ContainerLocator.Container;
			_regionManager = regionManager;
			_eventAggregator = eventAggregator;
			_settings = container.Resolve<INCheckSettings>().Settings;
			_nCheckAdminSrv = container.Resolve<INCheckAdminService>();
			_clientInfo = container.Resolve<ClientInfo>();
			// The handler is delivered on the UI thread because it changes the bound AuditLogViews
			// collection; it stays subscribed until UnLoadedCommand runs.
			_eventAggregator
				.GetEvent<NCheckDataServiceResponseEvent>()
			 .Subscribe(AdminAPICallResponseReceived, ThreadOption.UIThread);
			SavePasswordCommand = new DelegateCommand(SavePassword);
			BackUpDatabaseCommand = new DelegateCommand(async () => { await BackupDatabaseAsync(); });
			RestoreDatabaseCommand = new DelegateCommand(async () => { await RestoreDatabaseAsync(); });
			SavePasswordDbCommand = new DelegateCommand(async () => { await SaveDatabasePasswordAsync(); });
			ExportDataCommand = new DelegateCommand(CallExportDataView);
			ImportDataCommand = new DelegateCommand(CallImportDataView);
			UnLoadedCommand = new DelegateCommand(OnUnLoadedCommandHandler);


			ReExtractTemplatesCommand = new DelegateCommand<Object>(CallReExtractTemplatesView);
			// Offline mode comes from the device setting, but a Standalone service type forces it
			// off whatever the setting says.
			IsOfflineEnabled = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.OFFLINE_ENABLED);
			if (_settings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.Standalone)
			{
				IsOfflineEnabled = false;
			}
			// Called with null only to build and reset both password child view models; the
			// navigation context is not read.
			OnNavigatedTo(null);
			// Later decides whether SavePassword sends empty strings instead of the entered
			// passwords.
			IsEmptyPasswordAllow = ContainerLocator.Container.Resolve<INCheckSettings>().Settings.IsEmptyPasswordAllow;
			// Fixed filter choices. SelectedAuditAction starts as null, and that null is sent as
			// the auditAction parameter until the user picks one.
			AuditActionList = new ObservableCollection<string>(){
				"LOGIN",
				"LOGOUT",
				"ADD_EVENTLOG",
				"MODIFY_EVENTLOG",
				"DELETE_EVENTLOG",
				"ADD_PERSON",
				"MODIFY_PERSON",
				"DELETE_PERSON"
			};
			// Each of these setters already publishes a request, so construction sends three in
			// all. The first one pairs the start date with an EndDate still at DateTime.MinValue.
			// Each call replaces _payload, so only a reply equal to the last request is shown.
			StartDate = DateTime.Now.AddMonths(-1);
			EndDate = DateTime.Now;
			AuditLogViews = new ObservableCollection<AuditLogView>();
			RefreshAuditLogs();
		}
		/// <summary>
		/// Detaches the response handler. Nothing here subscribes it again, so this instance gets
		/// no further audit-log replies after it runs.
		/// </summary>
		private void OnUnLoadedCommandHandler()
		{
			_eventAggregator
				.GetEvent<NCheckDataServiceResponseEvent>()
			 .Unsubscribe(AdminAPICallResponseReceived);
		}

		#endregion

		#region Event Handler

		/// <summary>
		/// Every response on this event arrives here, so only a payload equal to the latest request
		/// with operation GET_AUDIT_LOGS is handled. On SUCCESS the list is rebuilt with timestamps
		/// formatted as yyyy-MM-dd HH:mm:ss. Any other status leaves the earlier rows in place.
		/// </summary>
		private void AdminAPICallResponseReceived(NCheckDataServicePayload value)
		{
			try
			{
				if (value.Equals(_payload))
				{
					if (value.Operation == NCheckOperation.GET_AUDIT_LOGS)
					{
						try
						{
							// If Response is another type, 'as' yields null and the status check
							// throws; the inner catch logs that, and finally still clears the busy
							// flag.
							var response = value.Response as NCheckResponse<List<AuditLog>>;
							if (response.StatusCode == NCheckResponseStatus.SUCCESS)
							{
								// Cleared only on success, so a failed query keeps the previous
								// results visible.
								AuditLogViews.Clear();
								var auditLogs = response.ReturnValue;
								foreach (var log in auditLogs)
								{
									AuditLogViews.Add(new AuditLogView
									{
										Username = log.Username,
										AuditAction = log.AuditAction,
										Description = log.Description,
										CreatedAt = log.CreatedAt.ToString("yyyy-MM-dd HH:mm:ss"),
										ModifiedAt = log.ModifiedAt.ToString("yyyy-MM-dd HH:mm:ss")
									});
								}
							}
						}
						catch (Exception exception)
						{
							_logger.Error(exception);
						}
						finally
						{
							// Runs after any matched audit-log reply, whatever its outcome, so the
							// busy flag set by RefreshAuditLogs is cleared.
							RefreshingAuditLogs = false;
						}
					}
				}
			}
			catch (Exception exception)
			{
				_logger.Error("Error in AdminAPICallResponseReceived");
				_logger.Error(exception);
			}
		}
		#endregion
		#region Private Method

		/// <summary>
		/// Shows the import dialog and waits until it closes; the closing handler does nothing and
		/// the result is discarded. The method is async void, so this catch is the only place its
		/// exceptions are handled.
		/// </summary>
		private async void CallImportDataView()
		{
			try
			{
				var showMeViewBM = new DataImportUserControl()
				{
					DataContext = new DataImportUserControlViewModel(_regionManager, _eventAggregator)
				};
				var _ = await DialogHost.Show(showMeViewBM, "RootDialog", (object sender, DialogClosingEventArgs eventArgs) =>
				{
				});
			}
			catch (Exception exception)
			{
				_logger.Error(exception);
			}
		}

		/// <summary>
		/// Same pattern as the import dialog, with the export view and its own view model.
		/// </summary>
		private async void CallExportDataView()
		{
			try
			{
				var showMeViewBM = new DataExportUserControl()
				{
					DataContext = new DataExportUserControlViewModel(_regionManager, _eventAggregator)
				};
				var _ = await DialogHost.Show(showMeViewBM, "RootDialog", (object sender, DialogClosingEventArgs eventArgs) =>
				{
				});
			}
			catch (Exception exception)
			{
				_logger.Error(exception);
			}
		}
		#endregion

		#region Command Container
		/// <summary>
		/// Snapshots the current filter into a parameter map with the keys startDate, endDate and
		/// auditAction. The reply comes back through AdminAPICallResponseReceived, which matches it
		/// against the _payload set here.
		/// </summary>
		private void RefreshAuditLogs()
		{
			try
			{
				var startDate = StartDate;
				var endDate = EndDate;
				Dictionary<string, object> keyValuePairs = new Dictionary<string, object>();
				keyValuePairs.Add("startDate", startDate);
				keyValuePairs.Add("endDate", endDate);
				keyValuePairs.Add("auditAction", SelectedAuditAction);
				_payload = new NCheckDataServicePayload
				{
					ParameterMap = keyValuePairs,
					Operation = NCheckOperation.GET_AUDIT_LOGS,
				};
				RefreshingAuditLogs = true;

				_eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(_payload);
			}
			catch (Exception exception)
			{
				_logger.Error(exception);
			}
		}

		/// <summary>
		/// Queries the admin service directly with the same filter, without going through the event
		/// aggregator.
		/// </summary>
		private NCheckResponse<List<AuditLog>> GetAuditLogs()
		{
			var startDate = StartDate;
			var endDate = EndDate;
			var nCheckResponse = _nCheckAdminSrv.GetAuditLogs(startDate, endDate, SelectedAuditAction);
			return nCheckResponse;
		}

		#endregion
		#region Properties
		public ICommand SavePasswordCommand { get; set; }
		public ICommand BackUpDatabaseCommand { get; set; }
		public ICommand RestoreDatabaseCommand { get; set; }
		public ICommand SavePasswordDbCommand { get; set; }
		public ICommand ReExtractTemplatesCommand { get; set; }

		public ICommand ExportDataCommand { get; set; }
		public ICommand ImportDataCommand { get; set; }

		private PasswordChangeUserControlViewModel _databaseEncyptionPasswordViewModel;

		/// <summary>
		/// Child form for the database encryption password, used by SaveDatabasePasswordAsync.
		/// </summary>
		public PasswordChangeUserControlViewModel DatabaseEncyptionPasswordViewModel
		{
			get { return _databaseEncyptionPasswordViewModel; }
			set { SetProperty(ref _databaseEncyptionPasswordViewModel, value); }
		}
		private PasswordChangeUserControlViewModel _adminPasswordViewModel;

		/// <summary>
		/// Child form for the admin password, used by SavePassword.
		/// </summary>
		public PasswordChangeUserControlViewModel AdminPasswordViewModel
		{
			get { return _adminPasswordViewModel; }
			set { SetProperty(ref _adminPasswordViewModel, value); }
		}

		private bool _isEmptyPasswordAllow;

		public bool IsEmptyPasswordAllow
		{
			get { return _isEmptyPasswordAllow; }
			set { SetProperty(ref _isEmptyPasswordAllow, value); }
		}

		private bool _isOfflineEnabled;

		public bool IsOfflineEnabled
		{
			get { return _isOfflineEnabled; }
			set { SetProperty(ref _isOfflineEnabled, value); }
		}

		private int _passwordScore;

		public int PasswordScore
		{
			get
			{
				return _passwordScore;
			}
			set
			{
				SetProperty(ref _passwordScore, value);
			}
		}

		#endregion

		#region Audit Log Properties

		private ObservableCollection<AuditLogView> _auditLogs;

		public ObservableCollection<AuditLogView> AuditLogViews
		{
			get { return _auditLogs; }
			set { SetProperty(ref _auditLogs, value); }
		}

		private ObservableCollection<string> _auditActionList;

		public ObservableCollection<string> AuditActionList
		{
			get { return _auditActionList; }
			set { SetProperty(ref _auditActionList, value); }
		}

		private string _selectedAuditAction;

		/// <summary>
		/// The setter republishes a request unconditionally, even when SetProperty finds the value
		/// unchanged.
		/// </summary>
		public string SelectedAuditAction
		{
			get { return _selectedAuditAction; }
			set
			{
				SetProperty(ref _selectedAuditAction, value);
				RefreshAuditLogs();
			}
		}

		private bool _refreshingAuditLogs;

		/// <summary>
		/// True from publishing a request until a matching reply has been handled.
		/// </summary>
		public bool RefreshingAuditLogs
		{
			get { return _refreshingAuditLogs; }
			set { SetProperty(ref _refreshingAuditLogs, value); }
		}


		/// <summary>
		/// The most recent audit-log request; replies are compared with it through Equals.
		/// </summary>
		private NCheckDataServicePayload _payload;

		private DateTime _startDate;

		public DateTime StartDate
		{
			get { return _startDate; }
			set
			{
				SetProperty(ref _startDate, value);
				RefreshAuditLogs();
			}
		}

		private DateTime _endDate;

		public DateTime EndDate
		{
			get { return _endDate; }
			set
			{
				SetProperty(ref _endDate, value);
				RefreshAuditLogs();
			}
		}


		#endregion
		public ICommand UnLoadedCommand { get; set; }


		#region Method


		/// <summary>
		/// Resets both password child forms so that values entered earlier are not kept.
		/// </summary>
		private void OnInitController()
		{
			SetSavePasswordViewModel();
			SetBackupRestoreUserControlViewModel();
		}

		/// <summary>
		/// Shows the re-extraction dialog; the command parameter is ignored.
		/// </summary>
		private async void CallReExtractTemplatesView(Object obj)
		{
			try
			{
				var showMeViewBM = new BiometricReExtractionUserControl()
				{
					DataContext = new BiometricReExtractionUserControlViewModel(_regionManager, _eventAggregator)
				};
				var _ = await DialogHost.Show(showMeViewBM, "RootDialog", (object sender, DialogClosingEventArgs eventArgs) =>
				{
				});
			}
			catch (Exception exception)
			{
				_logger.Error(exception);
			}
		}

		/// <summary>
		/// Returns a Task so the command lambda can await it; errors from showing the backup dialog
		/// are logged here.
		/// </summary>
		private async System.Threading.Tasks.Task BackupDatabaseAsync()
		{
			try
			{
				var showMeViewBM = new BackupdatabaseUserControl()
				{
					DataContext = new BackupdatabaseUserControlViewModel(_regionManager, _eventAggregator)
				};
				var _ = await DialogHost.Show(showMeViewBM, "RootDialog", (object sender, DialogClosingEventArgs eventArgs) => { });
			}
			catch (Exception exception)
			{
				_logger.Error(exception);
			}
		}



		/// <summary>
		/// Unlike the other dialogs, the restore view model receives only the event aggregator.
		/// </summary>
		private async System.Threading.Tasks.Task RestoreDatabaseAsync()
		{
			try
			{
				var showMeViewBM = new RestoreDatabaseUserControl()
				{
					DataContext = new RestoreDatabaseUserControlViewModel(_eventAggregator)
				};
				var _ = await DialogHost.Show(showMeViewBM, "RootDialog", (object sender, DialogClosingEventArgs eventArgs) =>
				{
				});
			}
			catch (Exception exception)
			{
				_logger.Error(exception);
			}
		}



		/// <summary>
		/// Changes the admin password through the admin service, with isChangeDbPassword passed as
		/// false. When IsEmptyPasswordAllow is set, both the current and the new password are sent
		/// as empty strings. On SUCCESS the flag is written into the settings, which are stored
		/// back on the container's INCheckSettings, and the forms are reset. INCORRECT_PASSWORD and
		/// other failures get different messages.
		/// </summary>
		private async void SavePassword()
		{
			try
			{

				var currentPasswordDb = IsEmptyPasswordAllow ? "" : AdminPasswordViewModel.CurrentPasswordDb;
				var newPasswordDb = IsEmptyPasswordAllow ? "" : AdminPasswordViewModel.NewPasswordDb;
				var isChangeDbPassword = false;

				var nCheckResponse = _nCheckAdminSrv.ChangePassword(currentPasswordDb, newPasswordDb, isChangeDbPassword);
				var messageUserControlViewModel = new MessageUserControlViewModel();
				if (nCheckResponse.StatusCode == NCheckResponseStatus.SUCCESS)
				{
					_settings.IsEmptyPasswordAllow = IsEmptyPasswordAllow;
					ContainerLocator.Container.Resolve<INCheckSettings>().Settings = _settings;
					OnInitController();
					messageUserControlViewModel.Message = Resource.PasswordChangedSuccessfully_Str;
				}
				else
				{
					_logger.Error(nCheckResponse.StatusDescription);
					if (nCheckResponse.StatusCode == NCheckResponseStatus.INCORRECT_PASSWORD)
						messageUserControlViewModel.Message = Resource.InvalidPassword_Str;
					else
						messageUserControlViewModel.Message = Resource.ErrorOccurredWhileChangingPassword_Str;
				}

				// The outcome, success or failure, is always shown in a message dialog.
				var messageViewBM = new MessageUserControl()
				{
					DataContext = messageUserControlViewModel
				};
				var _ = await DialogHost.Show(messageViewBM, "RootDialog", (object sender, DialogClosingEventArgs eventArgs) =>
				{
				});
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
			}
		}
		/// <summary>
		/// Re-keys the database file. The path is the standalone path when the service type is
		/// Standalone and the offline path otherwise. With null settings, the null-conditional
		/// comparison is false, so the offline path is used.
		/// </summary>
		private async System.Threading.Tasks.Task SaveDatabasePasswordAsync()
		{
			try
			{
				var settingsInDb = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
				var clientInfo = ContainerLocator.Container.Resolve<ClientInfo>();
				var dbFName = settingsInDb?.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.Standalone ? DbHelper.GetStandaloneDbPath(clientInfo, settingsInDb) : DbHelper.GetOfflineDbPath(clientInfo, settingsInDb);

				// DBUtils.ChangePassword takes the new password before the current one.
				var isChanged = DBUtils.ChangePassword(dbFName, DatabaseEncyptionPasswordViewModel.NewPasswordDb, DatabaseEncyptionPasswordViewModel.CurrentPasswordDb);
				var messageUserControlViewModel = new MessageUserControlViewModel();
				// True resets the forms and reports success, and false reports an invalid
				// password.
				if (isChanged == true)
				{
					OnInitController();
					messageUserControlViewModel.Message = Resource.PasswordChangedSuccessfully_Str;
				}
				else if (isChanged == false)
				{
					messageUserControlViewModel.Message = Resource.InvalidPassword_Str;
				}
				else
				{
					messageUserControlViewModel.Message = Resource.ErrorOccurredWhileChangingPassword_Str;
				}
				var messageViewBM = new MessageUserControl()
				{
					DataContext = messageUserControlViewModel
				};
				var _ = await DialogHost.Show(messageViewBM, "RootDialog", (object sender, DialogClosingEventArgs eventArgs) =>
				{
				});
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
			}
		}
		public void OnNavigatedTo(NavigationContext navigationContext)
		{
			OnInitController();
		}

		private void SetSavePasswordViewModel()
		{
			if (DatabaseEncyptionPasswordViewModel == null)
				DatabaseEncyptionPasswordViewModel = new PasswordChangeUserControlViewModel();

			DatabaseEncyptionPasswordViewModel.Reset();

			// The default-password warning appears only when DBUtils.IsPassword accepts this
			// literal; otherwise the instruction is cleared.
			DatabaseEncyptionPasswordViewModel.UerInstruction = DBUtils.IsPassword("123456") ? Resource.DefaultDBPasswordWarnning_Description_Str : null;
		}
		/// <summary>
		/// Creates the admin password form if needed, resets it and clears its instruction text.
		/// </summary>
		private void SetBackupRestoreUserControlViewModel()
		{
			if (AdminPasswordViewModel == null)
				AdminPasswordViewModel = new PasswordChangeUserControlViewModel();

			AdminPasswordViewModel.Reset();

			AdminPasswordViewModel.UerInstruction = null;
		}
		/// <summary>
		/// Returning true lets Prism reuse this instance when navigating here, so OnNavigatedTo
		/// resets the forms on the existing object.
		/// </summary>
		public bool IsNavigationTarget(NavigationContext navigationContext)
		{
			return true;
		}

		public void OnNavigatedFrom(NavigationContext navigationContext)
		{
		}


		#endregion
	}
}

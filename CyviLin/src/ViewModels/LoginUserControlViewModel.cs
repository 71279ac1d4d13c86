/*
 * Drives the client registration screen: it picks a service mode (cloud, on-premises or
 * standalone), collects a registration code and server address, and registers the device.
 * Construction resolves settings, client info and licensing, works out which modes are allowed,
 * and restores the saved mode and server URL. The code can be typed or scanned; Continue infers
 * the mode and server from the code's shape, then Finish runs RegisterClient on a background task.
 * RegisterClient either builds a local standalone registration or calls the remote register_client
 * service, stores the result in the shared settings, and publishes aggregator events. A network
 * probe can fill in a discovered server address, and a SQLite version check decides whether an
 * older database file may be imported. RegisterClient and the probe search share the IsBusy flag,
 * so only one of them runs at a time.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using MaterialDesignThemes.Wpf;
using Microsoft.Data.Sqlite;
using Microsoft.Win32;
using NCheck.Core;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Networking;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Util.URLUtils;
using NCheckDatabase.Utils;
using CyviLin.Domain;
using CyviLin.Views;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Unity;
using Unity;
using Common.UI;
using Common.UI.EventAggregators;
using Common.UI.ViewModels;
using Common.UI.Views;
using Common.UI.utils;
using ControlPanelUI.Views;

namespace CyviLin.ViewModels
{
    /// <summary>
    /// LoginUserControlViewModel
    /// </summary>
    public class LoginUserControlViewModel : BindableBase, INavigationAware
    {
        #region "Variables"

        /// <summary>
        /// logger instance
        /// </summary>
        private static readonly ILogger logger;
        /// <summary>
        /// region manager
        /// </summary>
        private readonly IRegionManager _regionManager;

        /// <summary>
        /// client info
        /// </summary>
        private ClientInfo _client;
        
        /// <summary>
        /// licensing service
        /// </summary>
        private ILicensingService _iLicensingService;
        /// <summary>
        /// is busy
        /// </summary>
        private bool _isBusy;

        /// <summary>
        /// event  aggregator instance
        /// </summary>
        private IEventAggregator _eventAggregator;
        
        /// <summary>
        /// probe instance
        /// </summary>
        private Probe _probe;

        /// <summary>
        /// type of service ( cloud , on-premises, standalone )
        /// </summary>
        private ServiceType _serviceMode;

        /// <summary>
        /// is show token
        /// </summary>
        private bool _showToken;

        /// <summary>
        /// is cloud
        /// </summary>
        private bool _isCloud;

        /// <summary>
        /// connection error
        /// </summary>
        private bool _connectionError;

        /// <summary>
        /// status msg
        /// </summary>
        private string _statusMsg;

        /// <summary>
        /// registration code
        /// </summary>
        private string _registrationCode;

        /// <summary>
        /// standalone needs to be enabled
        /// </summary>
        private bool _isStandaloneEnabled;

        /// <summary>
        /// Is cloud registration enabled
        /// </summary>
        private bool _isCloudEnabled;

        /// <summary>
        /// is register options panel to be displayed
        /// </summary>
        private bool _isRegisterOptionsPanelShowing;

        /// <summary>
        /// is on-premises registration to be enabled
        /// </summary>
        private bool _isOnPremisesEnabled;

        /// <summary>
        /// show help me decide option
        /// </summary>
        private bool _showHelpMeDecide;

        /// <summary>
        /// enable/import v4database migration
        /// </summary>
        private bool _importV4Database;

        /// <summary>
        /// show edit host entry
        /// </summary>
        private bool _editHostEntry;

        /// <summary>
        /// v4 database migration file path
        /// </summary>
        private string _v4DatabaseFilePath;

        /// <summary>
        /// server url
        /// </summary>
        private string _serverUrlRelative;

        /// <summary>
        /// registration description
        /// </summary>
        private string _registrationDescription;

        /// <summary>
        /// submit command
        /// </summary>
        private ICommand _submitCommand;

        /// <summary>
        /// open web command
        /// </summary>
        private ICommand _openWebCommand;

        /// <summary>
        /// help me decide command
        /// </summary>
        private ICommand _helpMeDecideCommand;

        /// <summary>
        /// search network command
        /// </summary>
        private ICommand _searchNetworkCommand;
        
        /// <summary>
        /// cancel command
        /// </summary>
        private ICommand _cancelCommand;

        /// <summary>
        ///  browse 4v database path command
        /// </summary>
        private ICommand _browse4VDatabasePathCommand;

        /// <summary>
        /// service type is changed command
        /// </summary>
        private ICommand _serviceTypeChangeCommand;

        /// <summary>
        /// command to open registration barcode scanner or qrcode scanner
        /// </summary>
        private ICommand _barcodeCommand;

        /// <summary>
        /// continue command ( on registration options page)
        /// </summary>
        private ICommand _continueCommand;

        /// <summary>
        /// back command ( host entry panel)
        /// </summary>
        private ICommand _backCommand;

        /// <summary>
        /// next command ( on host entry panel  )
        /// </summary>
        private ICommand _nextCommand;
        #endregion

        #region "Constructors"

        /// <summary>
        /// static constuctor
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static LoginUserControlViewModel()
        {
            // The logger is created once and shared by all instances. NoInlining keeps
            // GetCurrentMethod resolving to this constructor, so DeclaringType is this class.
            logger = LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        }
        /// <summary>
        /// default constructor
        /// </summary>
        /// <param name="regionManager"></param>
        /// <param name="eventAggregator"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LoginUserControlViewModel(IRegionManager regionManager,IEventAggregator eventAggregator)
        {
            // Any failure here is only logged and leaves the instance partly built. Commands
            // assigned after the failing step stay null, and _eventAggregator, which is assigned
            // last, stays null.
            try
            {
                var container = ContainerLocator.Container;
                _regionManager = regionManager;
                // Settings are read here only to restore a previously stored on-premises server
                // URL further down.
                Settings settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
                _client = container.Resolve<ClientInfo>();
                _iLicensingService = container.Resolve<ILicensingService>();
                
                // Prism re-evaluates CanSubmit whenever RegistrationCode, ServiceMode or
                // ServerUrlRelative raises PropertyChanged. The second ObservesProperty needs a
                // cast because SubmitCommand is typed as ICommand.
                SubmitCommand = new DelegateCommand(Finish, CanSubmit).ObservesProperty(() => RegistrationCode).ObservesProperty(() => ServiceMode);
                (SubmitCommand as DelegateCommand).ObservesProperty(() => ServerUrlRelative);
                SearchNetworkCommand = new DelegateCommand(SearchNetwork);
                OpenWebCommand = new DelegateCommand(OpenWeb);
                HelpMeDecideCommand = new DelegateCommand(HelpMeDecideOpenWeb);
                CancelCommand = new DelegateCommand(Cancel);
                BackCommand = new DelegateCommand(Back);
                BrowseV4DatabasePathCommand = new DelegateCommand(Browse4VDatabasePath);
                // The view passes the chosen mode as a command parameter, and OnServiceTypeChanged
                // matches its string form against the enum names.
                ServiceTypeChangeCommand = new DelegateCommand<object>(OnServiceTypeChanged);

                BarcodeCommand = new DelegateCommand(OpenBarcodeQrcodeScannerWindow);
                ContinueCommand = new DelegateCommand(Continue);
                NextCommand = new DelegateCommand(Next);
                
                //configure request access
                RegistrationDescription = string.Format(Resource.RegistrationDescription_Str,Resource.ProductNameShort_Str, Resource.ProductNameShort_Str, Resource.ProductNameShort_Str);
                // The registration description above is built from a resource format that takes
                // the short product name three times.
                ShowHelpMeDecide = ApplicationConfig.SHOW_HELP_ME_DECIDE_URL; 
                // Only these two client types can ever offer standalone. Every other application
                // gets standalone disabled, while the cloud and on-premises flags come from
                // configuration in both branches.
                if (_client.Application == ApplicationConfig.GetApplicationNameFor(ClientType.FACETONE) || _client.Application == ApplicationConfig.GetApplicationNameFor(ClientType.STANDARD))
                {
                    // A free licence disables standalone even when configuration allows it.
                    // Standalone follows ApplicationConfig.IsStandaloneAllowed only when IsFree()
                    // returns false.
                    IsStandaloneEnabled = _iLicensingService.IsFree() == false?ApplicationConfig.IsStandaloneAllowed:false;
                    IsOnPremisesEnabled = ApplicationConfig.IsOnPremisesAllowed;
                    IsCloudEnabled = ApplicationConfig.IsCloudAllowed;
                }
                else
                {
                    IsStandaloneEnabled = false;
                    IsOnPremisesEnabled = ApplicationConfig.IsOnPremisesAllowed;
                    IsCloudEnabled = ApplicationConfig.IsCloudAllowed;
                }
                // The order matters here. InitializeServiceType reads IsCloudEnabled and
                // IsOnPremisesEnabled, and CheckForMultipleRegistrationAccess counts all three
                // flags, so the flags must be set first.
                InitializeServiceType();
                // The options panel appears only when two or three modes are enabled. For example,
                // cloud and on-premises allowed with standalone off gives a count of 2, so the
                // panel shows.
                IsRegisterOptionsPanelShowing = CheckForMultipleRegistrationAccess();
                // Restores the stored server address only when the restored mode is on-premises
                // and a non-empty URL was saved. The text box then shows the host part without the
                // scheme.
                if (ServiceMode == ServiceType.OnPremises && settings.RegistrationInfo != null && !string.IsNullOrEmpty(settings.RegistrationInfo.ServerUrl))
                {
                    string url = settings.RegistrationInfo.ServerUrl;
                    ServerUrlRelative = url.Substring("https://".Length);
                }
                _eventAggregator = eventAggregator;
            }
            catch (Exception ex)
            {
                // Construction never throws to the container; errors are only logged.
                logger.Error(ex);
            }
        }
        #endregion

        #region "Properties"



        /// <summary>
        /// is busy 
        /// </summary>
        public bool IsBusy
        {
            // IsBusy is the guard shared by RegisterClient and StartSearchingPrintersInNetwork.
            // Each returns early while it is set. RegisterClient clears it in its finally block,
            // and OnProbeStopped clears it after a search.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._isBusy;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _isBusy, value); }
        }
        /// <summary>
        /// service mode
        /// </summary>
        public ServiceType ServiceMode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._serviceMode;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // ShowToken, IsCloud, IsOnPremises, ModeDescription and IsEnabledV4Migration are
                // all computed from _serviceMode, so each is re-announced here. Re-announcing
                // IsEnabledV4Migration makes bound views re-read it, and that getter re-checks the
                // database file and resets ImportV4Database and V4DatabaseFilePath.
                SetProperty(ref _serviceMode, value);
                RaisePropertyChanged(nameof(ShowToken));
                RaisePropertyChanged(nameof(IsCloud));
                RaisePropertyChanged(nameof(IsOnPremises));
                RaisePropertyChanged(nameof(ModeDescription));
                RaisePropertyChanged(nameof(IsEnabledV4Migration));
            }
        }

        /// <summary>
        /// show token
        /// </summary>
        public bool ShowToken
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // True for cloud and on-premises, where a registration code is needed, and false
                // only for standalone.
                return this._serviceMode != ServiceType.Standalone;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _showToken, value); }
        }
        /// <summary>
        /// is On premises 
        /// </summary>
        public bool IsOnPremises
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Computed from the mode; change notification for it comes only from ServiceMode's
                // setter.
                return this._serviceMode == ServiceType.OnPremises;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _isCloud, value); }
        }
        /// <summary>
        /// is cloud
        /// </summary>
        public bool IsCloud
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._serviceMode == ServiceType.Cloud;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {SetProperty(ref _isCloud,value); }
        }

        /// <summary>
        /// connection error
        /// </summary>
        public bool ConnectionError
        {
            // Set true by RegisterClient for unrecognised response statuses and for exceptions.
            // RegisterClient's finally block copies it into IsEnableManualHostEntry.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._connectionError;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _connectionError, value); }
        }
        /// <summary>
        /// status msg
        /// </summary>
        public string StatusMsg
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._statusMsg;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _statusMsg, value); }
        }
        /// <summary>
        /// registration code
        /// </summary>
        public string RegistrationCode
        {
            // Changing the code re-evaluates SubmitCommand's CanExecute. Continue uses the code's
            // length and first character to choose the mode.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._registrationCode;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _registrationCode, value); }
        }

        /// <summary>
        /// standalone needs to be enabled 
        /// </summary>
        public bool IsStandaloneEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._isStandaloneEnabled;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _isStandaloneEnabled, value); }
        }

        /// <summary>
        /// Is cloud registration enabled
        /// </summary>
        public bool IsCloudEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._isCloudEnabled;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _isCloudEnabled, value); }
        }


        /// <summary>
        /// show registration option panel
        /// </summary>
        public bool IsRegisterOptionsPanelShowing
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._isRegisterOptionsPanelShowing;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _isRegisterOptionsPanelShowing, value); }
        }

        /// <summary>
        /// is On-premisis registration enabled
        /// </summary>
        public bool IsOnPremisesEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._isOnPremisesEnabled;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _isOnPremisesEnabled, value); }
        }

        /// <summary>
        /// Show Help Me Decide Option
        /// </summary>
        public bool ShowHelpMeDecide
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._showHelpMeDecide;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _showHelpMeDecide, value); }
        }

        /// <summary>
        /// Enable/Import V4 Database Migration
        /// </summary>
        public bool ImportV4Database
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._importV4Database;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _importV4Database, value); }
        }


        /// <summary>
        /// Show Edit Host Entry
        /// </summary>
        public bool IsEnableManualHostEntry
        {
            // Controls the manual host entry panel. Continue sets it when no server address is
            // known, and RegisterClient's finally sets it after connection errors. Back, the
            // short-code path in Continue, and OnNavigatedTo clear it.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._editHostEntry;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _editHostEntry, value); }
        }

        /// <summary>
        /// V4DatabaseFilePath
        /// </summary>
        public string V4DatabaseFilePath
        {
            // Written by CheckForNCheckV4DatabaseAvailability, which stores the default path or an
            // empty string, and by Browse4VDatabasePath. Each availability check overwrites a
            // browsed path.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._v4DatabaseFilePath;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _v4DatabaseFilePath, value); }
        }


        /// <summary>
        /// check for database migration is enabled or not
        /// </summary>
        public bool IsEnabledV4Migration
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // This getter has side effects on every read. It probes the default database
                // location, which overwrites V4DatabaseFilePath, and sets ImportV4Database. The
                // returned value depends only on whether the mode is standalone.
                Settings settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
                if (CheckForNCheckV4DatabaseAvailability())
                {
                    // Import defaults on only when the old database file exists and settings say
                    // no standalone registration happened before. For example, file present and
                    // IsRegisteredStandaloneBefore false gives true; a missing file gives false.
                    ImportV4Database = !(settings.IsRegisteredStandaloneBefore);
                }
                else {
                    ImportV4Database = false;
                }
                return ServiceMode == ServiceType.Standalone;
            }
        }
        
        /// <summary>
        /// server url
        /// </summary>
        public string ServerUrl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (!string.IsNullOrEmpty(this.ServerUrlRelative) && !this.ServerUrlRelative.Contains(Uri.SchemeDelimiter))
                {
                    return "https://" + this.ServerUrlRelative;
                }
                return this.ServerUrlRelative;
            }
        }

        /// <summary>
        /// server url relative
        /// </summary>
        public string ServerUrlRelative
        {
            // Holds whatever address is current: typed, scanned, discovered by the probe, restored
            // from settings or set by Continue. It may or may not include a scheme.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._serverUrlRelative;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _serverUrlRelative, value); }
        }
        /// <summary>
        /// mode descirption
        /// </summary>

        public string ModeDescription
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Chooses the help text by mode. The cloud format receives the product name twice,
                // on-premises once, and the standalone text is used unformatted.
                if (ServiceMode == ServiceType.Cloud)
                {
                    return String.Format(Resource.CloudDescription_Str,Resource.ProductNameShort_Str, Resource.ProductNameShort_Str);
                }
                else if (ServiceMode == ServiceType.OnPremises)
                {
                    return String.Format(Resource.OnPremisesDescription_Str, Resource.ProductNameShort_Str);
                }
                else
                {
                    return Resource.StandaloneDescription;
                }
            }
        }
        /// <summary>
        /// registration description
        /// </summary>
        public string RegistrationDescription
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._registrationDescription;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _registrationDescription, value); }
        }


        /// <summary>
        /// register 
        /// </summary>
        public ICommand SubmitCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._submitCommand;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _submitCommand = value; }
        }

        /// <summary>
        /// open web command
        /// </summary>
        public ICommand OpenWebCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._openWebCommand;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _openWebCommand = value; }
        }

        /// <summary>
        /// help me decide command
        /// </summary>
        public ICommand HelpMeDecideCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._helpMeDecideCommand;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _helpMeDecideCommand = value; }
        }

        /// <summary>
        /// search network command
        /// </summary>
        public ICommand SearchNetworkCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._searchNetworkCommand;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _searchNetworkCommand = value; }
        }

        /// <summary>
        /// cancel 
        /// </summary>
        public ICommand CancelCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._cancelCommand;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _cancelCommand = value; }
        }

        /// <summary>
        /// Browse V4 Database Path Command 
        /// </summary>
        public ICommand BrowseV4DatabasePathCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._browse4VDatabasePathCommand;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _browse4VDatabasePathCommand = value; }
        }

        /// <summary>
        /// service type chanhe command
        /// </summary>
        public ICommand ServiceTypeChangeCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._serviceTypeChangeCommand;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _serviceTypeChangeCommand = value; }
        }


        /// <summary>
        /// barcode command
        /// </summary>
        public ICommand BarcodeCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._barcodeCommand;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _barcodeCommand = value; }
        }
        /// <summary>
        /// continue command on registration option page
        /// </summary>
        public ICommand ContinueCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._continueCommand;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _continueCommand = value; }
        }
        /// <summary>
        /// back command on host entry panel
        /// </summary>
        public ICommand BackCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._backCommand;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _backCommand = value; }
        }
        /// <summary>
        /// next command on host entry panel
        /// </summary>
        public ICommand NextCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._nextCommand;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _nextCommand = value; }
        }


        #endregion

        #region "Private methods"

        /// <summary>
        /// on navigated next command
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Next()
        {
            // The host entry panel is showing when Next is used, so Continue skips inferring the
            // mode from the code and registers with the address typed in the panel.
            Continue();
        }
        /// <summary>
        /// back
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Back()
        {
            // Only hides the host entry panel; the code and URL entered so far are kept.
            IsEnableManualHostEntry = false;
        }

        /// <summary>
        /// continue
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Continue()
        {
            // Clears any message from an earlier attempt before a new one starts.
            StatusMsg = string.Empty;
            // Codes of seven or more characters are treated as remote registration codes. Shorter
            // input, including "0000", falls through to the standalone check or the reset branch.
            if (!string.IsNullOrWhiteSpace(RegistrationCode) && RegistrationCode.Length >= 7)
            {
                // When the panel is hidden, the mode and server come from the code's shape. A
                // seven-character code such as "1234567" selects cloud with the first fixed URL.
                // An eight-character code starting with "1" selects cloud with the second fixed
                // URL. Any other code, such as "23456789" or a longer one, selects on-premises.
                if (!IsEnableManualHostEntry)
                {

                    var currentServerUrl = ServerUrlRelative;
                    if (RegistrationCode.StartsWith("1") && RegistrationCode.Length == 8)
                    {
                        ServerUrlRelative = "https://cloud.vendor-cn.example";
                        ServiceMode = ServiceType.Cloud;
                    }
                    else if (RegistrationCode.Length == 7)
                    {
                        ServerUrlRelative = "https://cloud.vendor.example";
                        ServiceMode = ServiceType.Cloud;
                    }
                    else
                    {
                        // On-premises keeps whatever address was already present, for example one
                        // scanned with the code or found by the network search.
                        ServiceMode = ServiceType.OnPremises;
                        ServerUrlRelative = currentServerUrl;
                    }
                }
                // With an address known, the text is given a scheme if it lacks one and must parse
                // as an absolute URI before Finish starts registration. A URL that fails to parse
                // is only logged, and StatusMsg stays empty.
                if (!string.IsNullOrEmpty(ServerUrlRelative))
                {
                    if (!this.ServerUrlRelative.Contains(Uri.SchemeDelimiter))
                    {
                        // Unlike ServerUrl, this writes the scheme into ServerUrlRelative itself,
                        // so the text box then shows the full URL. ServerUrl later returns it
                        // unchanged because it now contains "://".
                        ServerUrlRelative = "https://" + ServerUrlRelative;
                    }
                    Uri outu;

                    if (Uri.TryCreate(this.ServerUrlRelative, UriKind.Absolute, out outu))
                    {
                        Finish();
                    }
                    else
                    {
                        logger.Error("Invalid server url : " + this.ServerUrlRelative);
                    }
                }
                else {
                    // No address yet, for example an on-premises code with nothing typed or
                    // discovered: show the host entry panel and stop. NextCommand later re-enters
                    // Continue with the typed address.
                    IsEnableManualHostEntry = true;
                    return;
                }
            }
            else if ("0000".Equals(RegistrationCode) && _client.Application == ApplicationConfig.GetApplicationNameFor(ClientType.FACETONE))
            {
                // The literal code "0000" selects standalone, but only for this client type. The
                // server address is cleared, and RegisterClient repeats the same test to take its
                // standalone branch.
                ServiceMode = ServiceType.Standalone;
                ServerUrlRelative = string.Empty;
                Finish();
            }
            else
            {
                // Empty or too-short codes that are not "0000" only close the host panel; nothing
                // is registered.
                IsEnableManualHostEntry = false;
                return;
            }

        }
        /// <summary>
        /// open register client barcode or qrcode scanner on scan registration code click
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void OpenBarcodeQrcodeScannerWindow()
        {
            // Declared async void so the command can call it. Exceptions from showing the dialog
            // are caught here because nothing awaits this method.
            try
            {
                // Each scan gets a fresh scanner view and view model, which receive the region
                // manager and event aggregator.
                var view = new BarcodeQrCodeCaptureUserControl
                {
                    DataContext = new BarcodeQrCodeCaptureUserControlViewModel(_regionManager, _eventAggregator, true)
                };
                // Shows the scanner in the "RootDialog" host. The opened handler does nothing, and
                // all work happens in the closing handler once the dialog is dismissed.
                await DialogHost.Show(view, "RootDialog", (sender, args) => { }, (ag, cw) =>
               {
                   try
                   {
                       if (view.DataContext is BarcodeQrCodeCaptureUserControlViewModel vm)
                       {
                           // Capture is stopped before reading the result so no further code
                           // arrives while it is processed.
                           vm.StopCapturing();
                           RegistrationCode = vm.CapturedCode;
                           // The scanned text is split on commas. The first part becomes the code,
                           // and a non-empty second part replaces the server address. For example,
                           // "ABC1234,myhost:8443" gives code "ABC1234" and address "myhost:8443".
                           // A null captured code throws on Split, and the exception is logged
                           // below.
                           var scannerArray = vm.CapturedCode.Split(',');
                           if(scannerArray.Length > 0)
                           {
                               RegistrationCode = scannerArray[0];
                               if (scannerArray.Length > 1 && !String.IsNullOrEmpty(scannerArray[1]))
                               {
                                   ServerUrlRelative = scannerArray[1];
                               }
                               // Continue still applies its code-shape rules. A seven-character
                               // code, or an eight-character code starting with "1", replaces a
                               // scanned address with the fixed cloud URL.
                               Continue();
                           }
                       }
                   }
                   catch (Exception ex)
                   {
                       logger.Error(ex);
                   }
               });
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// check for appropritate access on registration panel
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CheckForMultipleRegistrationAccess()
        {
            // Counts the enabled modes and reports true for two or three, false for zero or one.
            int cAccess = 0;

            if (IsCloudEnabled) cAccess++;
            if (IsOnPremisesEnabled) cAccess++;
            if (IsStandaloneEnabled) cAccess++;
            if (cAccess > 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// check for ncheck v4 database availability
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CheckForNCheckV4DatabaseAvailability()
        {
            // Looks for the old database at the common application data folder, then
            // APPLICATION_NAME, then "NCheckServer", then "NCheckDb.db". The found path, or an
            // empty string, is stored in V4DatabaseFilePath, replacing any earlier value.
            string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            appDataPath = System.IO.Path.Combine(appDataPath, ApplicationConfig.APPLICATION_NAME);
            appDataPath = System.IO.Path.Combine(appDataPath, "NCheckServer");
            appDataPath = System.IO.Path.Combine(appDataPath, "NCheckDb.db");
            if (System.IO.File.Exists(appDataPath))
            {
                V4DatabaseFilePath = appDataPath;
                return true;
            }
            V4DatabaseFilePath = "";
            return false;
        }

        /// <summary>
        /// validate database before initiazing database
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ValidateV4DatabaseMigrationData()
        {
            // The checks run in order: non-empty path, existing file, then a supported version.
            // Each of the first two failures sets its own StatusMsg; the version check sets its
            // own message. Only full success clears StatusMsg.
            if (String.IsNullOrEmpty(V4DatabaseFilePath))
            {
                StatusMsg = Resource.PathCannotBeEmpty_Str;
                return false;
            }

            if (!File.Exists(V4DatabaseFilePath))
            {
                StatusMsg = Resource.PathIsNotValid_Str;
                return false;
            }
            if (!CheckForDatabaseMigrationFromV4())
            {
                return false;
            }
            StatusMsg = "";
            return true;
        }

        /// 
        /// <summary>
        /// check for database migration from v4 is valid or not
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CheckForDatabaseMigrationFromV4()
        {
            // Opens the chosen file as SQLite and reads the settings value stored under the key
            // VERSION. The connection is closed and disposed in finally on every path, including
            // after an exception.
            SqliteConnection con = null;
            try
            {
                con = new SqliteConnection("DataSource=" + this.V4DatabaseFilePath + ";");
                con.Open();
                using (SqliteCommand command = con.CreateCommand())
                {
                    command.CommandText = "SELECT settingsValue FROM settings WHERE SettingsKey = 'VERSION';";
                    command.Parameters.Clear();
                    var num = command.ExecuteScalar();
                    if (num != null)
                    {
                        // Only versions whose text starts with "1." through "4." are importable.
                        // For example, "4.2.1" returns true, while "5.0" or a missing row (null
                        // scalar) logs the value and returns false with a message.
                        if (num.ToString().StartsWith("1.") || num.ToString().StartsWith("2.") || num.ToString().StartsWith("3.") || num.ToString().StartsWith("4."))
                        {
                            return true;
                        }
                    }
                    logger.Error($"Selected db version: {num} is not suppported to import");
                    StatusMsg = "Selected database from previous version is not suppported to import";
                    return false;
                }
            }
            catch (Exception ex)
            {
                // A file that is not a SQLite database, or one without a settings table, ends here
                // and returns false with a generic message.
                logger.Error(ex);
                logger.Error("Error occurred while checking v4 migration version");
                StatusMsg = "Error occurred while migrating database from previous version";
                return false;
            }
            finally
            {
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        /// <summary>
        /// browse ncheck 4.V database file path
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Browse4VDatabasePath()
        {
            // Only *.db files are listed. ShowDialog returns a nullable bool, so only an explicit
            // confirmation with a non-empty file name replaces the path; cancelling keeps the old
            // one.
            var dialog = new OpenFileDialog
            {
                Filter = ".db|*.db"
            };
            if (dialog.ShowDialog() == true)
            {
                if (!string.IsNullOrEmpty(dialog.FileName))
                {
                    V4DatabaseFilePath = dialog.FileName;
                }
            }
        }

        /// <summary>
        /// initialize service type
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeServiceType()
        {
            // Without a saved registration, the first allowed mode in the order cloud,
            // on-premises, standalone is used. Standalone is the fallback even when it is not
            // enabled. With a saved registration, its stored service type is reused. Each
            // assignment raises ServiceMode's change notifications.
            var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            ServiceMode = settings.RegistrationInfo == null ? ServiceType.Cloud : settings.RegistrationInfo.ServiceInfo.ServiceType;
            if (settings.RegistrationInfo == null)
            {
                if (IsCloudEnabled)
                {
                    ServiceMode = ServiceType.Cloud;
                }
                else if (IsOnPremisesEnabled)
                {
                    ServiceMode = ServiceType.OnPremises;
                }
                else
                {
                    ServiceMode = ServiceType.Standalone;
                }
            }
            else
            {
                ServiceMode = settings.RegistrationInfo.ServiceInfo.ServiceType;
            }

        }

        /// <summary>
        /// on service type is changed
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnServiceTypeChanged(object obj)
        {
            // The parameter's string form is compared case-insensitively with the enum names, so
            // "cloud" and "Cloud" both match. Anything unrecognised selects standalone.
            string str = obj.ToString();
            if (str.Equals(ServiceType.Cloud.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                ServiceMode = ServiceType.Cloud;
            }
            else if (str.Equals(ServiceType.OnPremises.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                ServiceMode = ServiceType.OnPremises;
            }
            else
            {
                ServiceMode = ServiceType.Standalone;
            }

        }

        /// <summary>
        /// cancel
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Cancel()
        {
            // While the host entry panel is open, Cancel behaves like Back. Otherwise it publishes
            // the same REGISTER state event that a successful registration publishes.
            if (IsEnableManualHostEntry)
            {
                Back();
                return;
            }
            this._eventAggregator.GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.REGISTER);
            return;
        }
        /// <summary>
        /// open cloud admin portal
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenWeb()
        {
            try
            {
                // Opens the fixed admin portal address through the shell; any failure to start it
                // is only logged.
                Process.Start("https://cloud.vendor.example/admin_home");
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        /// <summary>
        /// open help me decide page
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HelpMeDecideOpenWeb()
        {
            try
            {
                // Builds the documentation address from a base URL and a path, and opens it;
                // errors are only logged.
                Process.Start(string.Format("{0}/documentation/clients.html#register-clients", "https://www.vendor.example"));
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        /// <summary>
        /// can submit
        /// </summary>
        /// <returns></returns>

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CanSubmit()
        {
            return CanFinish();

        }

        /// <summary>
        /// can finish registration
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CanFinish()
        {
            // Standalone can always be submitted. Cloud needs a non-blank code. On-premises needs
            // a code and an address that parses as a relative or absolute URI, which is a loose
            // check: plain "myhost" passes as a relative URI.
            if (ServiceMode == ServiceType.Standalone)
            {
                return true;
            }

            if (ServiceMode == ServiceType.Cloud)
            {
                if (!String.IsNullOrWhiteSpace(RegistrationCode))
                {
                    return true;
                }
                return false;
            }

            Uri rValue = null;
            if (!String.IsNullOrWhiteSpace(RegistrationCode)
            && !string.IsNullOrWhiteSpace(ServerUrlRelative)
            && Uri.TryCreate(ServerUrlRelative, UriKind.RelativeOrAbsolute, out rValue))
            {
                return true;
            }

            return false;

        }
        /// <summary>
        /// finish
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Finish()
        {
            // Registration runs on a thread-pool task that is not awaited. RegisterClient reports
            // its outcome only through bound properties and events, and it catches its own
            // exceptions.
            Task.Run(() => RegisterClient());
        }
        /// <summary>
        /// search network ( show host entry panel )
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void SearchNetwork()
        {
            // Starts the probe on a background task; the results arrive later through the probe's
            // events, not through this await.
            try
            {
                await Task.Factory.StartNew(() => StartSearchingPrintersInNetwork()
                );
            }
            catch (Exception ex) { logger.Error(ex); }
        }

        /// <summary>
        /// start searching printers in network
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void StartSearchingPrintersInNetwork()
        {
            try
            {
                // This uses the same IsBusy flag as RegisterClient. While a search holds it,
                // registration attempts return immediately, and the flag stays set until
                // OnProbeStopped runs.
                if (IsBusy)
                {
                    return;
                }
                IsBusy = true;
                // A new probe is created for each search. The handlers are attached before Start
                // so the first beacon update is delivered.
                _probe = new Probe("NCheck5");
                _probe.BeaconsUpdated += OnBeaconUpdated;
                _probe.OnStopped += OnProbeStopped;
                _probe.Start();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        /// <summary>
        /// on probe stopped
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnProbeStopped()
        {
            // This is the only place a network search releases IsBusy.
            IsBusy = false;
        }
        /// <summary>
        /// on beacon updated 
        /// </summary>
        /// <param name="beacons"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnBeaconUpdated(IEnumerable<BeaconLocation> beacons)
        {
            if (beacons.Count() > 0)
            {
                BeaconLocation beacon = null;
                beacon = beacons.Where(x => x != null).FirstOrDefault();
                if (beacon != null)
                {

                    string ip = string.Empty;
                    try
                    {
                        ip = Dns.GetHostEntry(beacon.Address.Address.ToString()).HostName;
                    }
                    catch (Exception)
                    {
                        ip = beacon.Address.Address.ToString();
                    }
                    ServerUrlRelative = ip + ":" + beacon.Address.Port;
                    if (_probe != null)
                        _probe.Stop();
                }
            }
        }

        /// <summary>
        /// get operating system name
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetOperatingSystemName()
        {

            // Maps Environment.OSVersion to a short Windows name. 9x platforms are chosen by minor
            // version and NT platforms by major version, with 6.x split by minor version. Any
            // unmatched combination returns an empty string.
            OperatingSystem osInformation = Environment.OSVersion;
            Version version = osInformation.Version;
            String os = "";
            switch (osInformation.Platform)
            {
                case PlatformID.Win32Windows:
                    {
                        switch (version.Minor)
                        {
                            case 0:
                                os = "95";
                                break;
                            case 10:
                                if (version.Revision.ToString() == "2222A")
                                    os = "98SE";
                                else
                                    os = "98";
                                break;
                            case 90:
                                os = "Me";
                                break;
                        }
                        break;
                    }
                case PlatformID.Win32NT:
                    {
                        switch (version.Major)
                        {
                            case 3:
                                os = "NT 3.51";
                                break;
                            case 4:
                                os = "NT 4.0";
                                break;
                            case 5:
                                if (version.Minor == 0)
                                    os = "2000";
                                else
                                    os = "XP";
                                break;
                            case 6:
                                if (version.Minor == 0)
                                    os = " Vista";
                                else if (version.Minor == 1)
                                    os = "7";
                                else if (version.Minor == 2)
                                    os = "8";
                                else
                                    os = "8.1";
                                break;
                            case 10:
                                os = "10";
                                break;
                        }
                        break;
                    }
            }
            return os;
        }


        /// <summary>
        /// start register 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RegisterClient()
        {
            // This early return sits before the try, so a call made while busy leaves IsBusy,
            // ConnectionError and the host panel untouched.
            if (IsBusy)
            {
                return;
            }
            try
            {
                // Clears the previous attempt's error state. IsBusy stays set until the finally
                // block below.
                ConnectionError = false;
                IsBusy = true;
                StatusMsg = string.Empty;
                // The device description comes from ClientInfo, with the device name used as code,
                // hardware id and description. The Application name is replaced below with a value
                // that depends on the licence type.
                Device device = new Device
                {
                    DeviceCode = _client.DeviceName,
                    HardwareId = _client.DeviceName,
                    Description = _client.DeviceName,
                    OperatingSystem = _client.ClientOS,
                    OsVersion = _client.ClientOSVersion,
                    Application = "NCHECK",
                    AppVersion = _client.AppVersion.ToString(),
                    Peripherals = new List<Peripheral>()
                };
                ServiceInfo info = new ServiceInfo
                {
                    ServiceType = ServiceMode
                };
                device.Application = ApplicationConfig.GetRegsiterClientName(ApplicationConfig.CLIENT_TYPE, _iLicensingService.IsFree());

                #region Standalone Registraion
                // This is the same test Continue uses for "0000", so the standalone path is taken
                // without any network call.
                if (_client.Application == ApplicationConfig.GetApplicationNameFor(ClientType.FACETONE) && "0000".Equals(RegistrationCode))
                {
                    // clear the remote service registration.
                    ContainerLocator.Container.GetContainer().RegisterInstance<INCheckService>("NCheckRemoteService", null);

                    // create new device infor object for standalone.
                    var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
                    // Standalone has no server account, so a local customer with a fixed company
                    // and user name is attached to the device.
                    Customer customer = new Customer();
                    customer.Company = "Standalone";
                    customer.OAuth2User = new OAuth2User();
                    customer.OAuth2User.UserName = "admin";
                    customer.OAuth2User.Password = "";

                    device.Customer = customer;
                    // create new service information object for standalone.
                    settings.RegistrationInfo = new RegistrationInfo
                    {
                        DeviceInfo = device,
                        ServiceInfo = info,
                        DatabaseId = "Standalone",
                        ServiceSettings = new List<ServiceSetting>()
                    };
                    // Standalone defaults: duplicate event timeout 3, a default configuration in
                    // identification mode for any event, work-hours summary on, and no restricted
                    // locations.
                    settings.RegistrationInfo.DuplicateEventTimeout = 3;
                    settings.RegistrationInfo.DeviceInfo.DefaultConfiguration = new PeripheralConfiguration
                    {
                        ConfigurationName = "Default",
                        Events = PeripheralConfigEvent.ANY,
                        Description = "Default Configuration",
                        Mode = PeripheralConfigMode.IDENTIFICATION,
                        ExternalExecutableList = new List<ExternalExecutable>(),
                    };
                    settings.RegistrationInfo.ShowWorkHoursSummary = true;
                    settings.RegistrationInfo.RestrictedLocations = new List<RestrictedLocation>();

                    // save settings

                    ContainerLocator.Container.Resolve<INCheckSettings>().Settings = settings;
                    // After the settings are stored, the DBUtils flag is reset. Then the state,
                    // service-mode and results-reset events are published in that order.
                    DBUtils.IsTriedDeleteTempDbFiles = false;
                    this._eventAggregator.GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.REGISTER);
                    this._eventAggregator.GetEvent<ServiceModeChangedEvent>().Publish(true);
                    _eventAggregator.GetEvent<ResultsResetChangedEvent>().Publish();
                    
                }
                #endregion
                else
                {
                    device.Application = ApplicationConfig.GetRegsiterClientName(ApplicationConfig.CLIENT_TYPE, _iLicensingService.IsFree());
                    NCheckResponse<DeviceView> res = new NCheckRemoteService(new Uri(ServerUrl), "register_client", RegistrationCode, RegistrationCode, SSLUIUtils.SSLCeriticateCallback).RegisterDevice(device);
                    if (res.StatusCode == NCheckResponseStatus.SUCCESS)
                    {
                        // The server's service type is replaced by the locally chosen mode before
                        // it is stored.
                        res.ReturnValue.ServiceInfo.ServiceType = ServiceMode;
                        // The named remote-service registration is first set to null, then
                        // replaced with a new instance that uses the same certificate callback.
                        ContainerLocator.Container.GetContainer().RegisterInstance<INCheckService>("NCheckRemoteService", null);
                        var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
                        ContainerLocator.Container.GetContainer().RegisterInstance<INCheckService>("NCheckRemoteService", new NCheckRemoteService(SSLUIUtils.SSLCeriticateCallback));
                        // The stored registration is filled from the server response together with
                        // the normalised server URL.
                        settings.RegistrationInfo = new RegistrationInfo
                        {
                            ServerUrl = ServerUrl,
                            DeviceInfo = res.ReturnValue.Device,
                            DeviceUsername = res.ReturnValue.DeviceUsername,
                            DevicePassword = res.ReturnValue.DevicePassword,
                            ServiceInfo = res.ReturnValue.ServiceInfo,
                            Thumbnail = res.ReturnValue.Thumbnail,
                            RestrictedLocations = res.ReturnValue.RestrictedLocation,
                            ServiceSettings = res.ReturnValue.ServiceSettings,
                            DatabaseId = res.ReturnValue.ServiceInfo.DatabaseID
                        };

                        try
                        {
                            // DUPLICATE_EVENT_TIMEOUT comes from the service settings, with 3 used
                            // when the key is absent; for example, "5" gives 5. A non-numeric
                            // value or a null settings list throws and is swallowed, leaving both
                            // fields unset here.
                            ServiceSetting setting = settings.RegistrationInfo.ServiceSettings.Where(x => x.Key.Equals("DUPLICATE_EVENT_TIMEOUT")).FirstOrDefault();
                            settings.RegistrationInfo.DuplicateEventTimeout = setting != null ? int.Parse(setting.Value) : 3;
                            settings.RegistrationInfo.ShowWorkHoursSummary = true;
                        }
                        catch { }

                        // Assigned back through INCheckSettings in the same way as the standalone
                        // branch.
                        ContainerLocator.Container.Resolve<INCheckSettings>().Settings = settings;


                        DBUtils.IsTriedDeleteTempDbFiles = false;
                        this._eventAggregator.GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.REGISTER);
                        // Unlike the standalone branch, this branch also publishes group, person
                        // and location information built from the client, the settings and the
                        // response.
                        this._eventAggregator.GetEvent<RegisteredGroupPersonLocationInfoChangedEvent>().Publish(Domain.Util.GetRegisretedGroupPersonLocationInfo(_client, settings, res.ReturnValue));
                        this._eventAggregator.GetEvent<ServiceModeChangedEvent>().Publish(true);
                        _eventAggregator.GetEvent<ResultsResetChangedEvent>().Publish();
                    }
                    else if (res.StatusCode == NCheckResponseStatus.INVALID_TOKEN)
                    {
                        // Rejected or expired tokens and invalid device data only set a message.
                        // ConnectionError stays false, so the host panel is closed afterwards.
                        StatusMsg = Resource.InvalidToken_Str;
                    }
                    else if (res.StatusCode == NCheckResponseStatus.TOKEN_EXPIRED)
                    {
                        StatusMsg = Resource.TokenExpired_Str;
                    }
                    else if (res.StatusCode == NCheckResponseStatus.INVALID_PARAMETERS)
                    {
                        StatusMsg = Resource.DeviceInformationInvalid_Str;
                    }
                    else
                    {
                        // Any other status counts as a connection error, so the finally block
                        // reopens the host entry panel for the user to correct the address.
                        ConnectionError = true;
                        StatusMsg = Resource.ErrorConnectingTheServer_Str;
                    }
                    // Published after every remote attempt that returns a response, whether it
                    // succeeded or failed. It is not published for standalone or when an exception
                    // occurs.
                    this._eventAggregator.GetEvent<RegisterPropertyEnabledChangedEvent>().Publish(true);

                }
                // The finally block still runs after this return.
                return;
            }
            catch (Exception ex)
            {
                ConnectionError = true;
                logger.Error(ex);
                // The finally block overrides this value: because ConnectionError is now true, the
                // panel ends up shown after an exception.
                IsEnableManualHostEntry = false;
            }
            finally
            {
                // Releases the busy guard and shows the host entry panel exactly when
                // ConnectionError is true.
                IsBusy = false;
                IsEnableManualHostEntry = ConnectionError == true ? true : false;
            }
        }

        #endregion

        #region INavigationAware
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            //server url 
            ServerUrlRelative = string.Empty;
            // Every arrival at the view starts from an empty code and address and the panel
            // closed, which discards any URL the constructor restored. Raising
            // IsEnabledV4Migration re-runs its database check.
            RegistrationCode = null;
            IsEnableManualHostEntry = false;
            RaisePropertyChanged("ShowCancel");
            RaisePropertyChanged("IsEnabledV4Migration");
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Always true, so Prism reuses this instance for every navigation to the view and
            // relies on OnNavigatedTo to reset it.
            return true;
        }

        /// <summary>
        /// Nothing is cleaned up on leaving; state persists until the next OnNavigatedTo resets it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }
        #endregion
    }
}

/*
 * Backs a WPF settings screen that writes to two places: device configuration values held by a
 * data service, and locally stored settings reached through the shared INCheckSettings instance.
 * Service values are requested and updated by publishing NCheckDataServicePayload objects on a
 * request event. Replies arrive on a response event and are matched against the single latest
 * request kept in _currentRequest. Local values are changed in place on Settings and then assigned
 * back to INCheckSettings. An initialization flag, cleared by LoadedCommand, keeps most setters
 * from sending loaded values back to the service. Admin password changes use the same request
 * channel.
 */
using MaterialDesignThemes.Wpf;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Util;
using NCheck.Core.Util.URLUtils;
using NCheckStandalone.Views;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;
using Common.UI.EventAggregators;

namespace NCheckStandalone.ViewModels
{
    /// <summary>
    /// View model for the settings screen. Service-side values flow in through the load reply and
    /// out through UpdateServiceSetting. Local device values flow out through setters that modify
    /// Settings and reassign it. The password form and the external-executable list each have their
    /// own command-driven flow.
    /// </summary>
    public class SettingControlViewModel : BindableBase
    {
        /// <summary>
        /// Shared by all instances and assigned once in the static constructor, so every entry
        /// written here is logged under this class's type.
        /// </summary>
        private static readonly ILogger Logger;
        /// <summary>
        /// Used here only to pass to the view models of the external-executable dialogs.
        /// </summary>
        private readonly IRegionManager _regionManager;
        /// <summary>
        /// Carries both directions of the data-service exchange: requests are published on
        /// NCheckDataServiceRequestEvent and replies arrive on NCheckDataServiceResponseEvent. It
        /// also carries the kiosk-mode ServiceSettingsChangedEvent.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Its Application name decides whether a successful kiosk-mode update is also written into
        /// the locally stored service settings.
        /// </summary>
        private ClientInfo _clientInfo;
        private INCheckAdminService _adminService;
        /// <summary>
        /// True from construction until the view raises LoadedCommand. While it is true, the
        /// guarded setters store their value without publishing an update request. This lets the
        /// load reply fill the screen without sending each value straight back to the service.
        /// </summary>
        private bool _isInitializing;
        /// <summary>
        /// Each PasswordBox field holds the last control passed in by its password-changed command,
        /// so ClearPasswords can empty the visible boxes as well as the strings. Each field stays
        /// null until its command has run once.
        /// </summary>
        private PasswordBox _currentPasswordBox;
        private PasswordBox _confirmPasswordBox;
        private PasswordBox _newPasswordBox;
        private bool _isEmptyPasswordAllow;
        private Settings _settings;
        private ObservableCollection<ServiceSetting> _serviceSetting;
        private ObservableCollection<ExternalExecutable> _externalExecutableList;
        private string _currentPassword;
        private string _confirmPassword;
        private string _password;
        private string _passwordErrorMessage;
        /// <summary>
        /// Tracks one request at a time. Each publish replaces it, and OnDataServiceResponse
        /// ignores any payload that does not equal it. A reply to an earlier request is therefore
        /// dropped once a newer request has been sent, unless the two payloads compare equal.
        /// </summary>
        private NCheckDataServicePayload _currentRequest;
        /// <summary>
        /// When true, SavePassword skips validation and asks the service to switch to an empty
        /// admin password. After a successful change, this value is copied into
        /// Settings.IsEmptyPasswordAllow.
        /// </summary>
        public bool IsEmptyPasswordAllow
        {
            get
            {
                return _isEmptyPasswordAllow;
            }
            set
            {
                SetProperty<bool>(ref _isEmptyPasswordAllow, value);
            }
        }
        /// <summary>
        /// The shared settings object resolved from INCheckSettings in the constructor. Many
        /// setters below change it in place and then assign it back to INCheckSettings.Settings to
        /// hand the change over.
        /// </summary>
        public Settings Settings
        {
            get
            {
                return _settings;
            }
            set
            {
                SetProperty<Settings>(ref _settings, value);
            }
        }
        /// <summary>
        /// Each option-list getter below builds a new list on every read. Each list pairs an enum
        /// value with its localized label from Resource, and the list order is the order in which
        /// the options appear.
        /// </summary>
        public IEnumerable<KeyValuePair<ManualCaptureStartTypes, string>> ManaulCaptureStartOptionsList
        {
            get
            {
                return new List<KeyValuePair<ManualCaptureStartTypes, string>>
                {
                    new KeyValuePair<ManualCaptureStartTypes, string>(ManualCaptureStartTypes.CHECK_IN_CHECKOUT_SELECTION, Resource.CheckInCheckOutSelection_Str),
                    new KeyValuePair<ManualCaptureStartTypes, string>(ManualCaptureStartTypes.SELECT_START_BUTTON, Resource.SelectStartButton_Str)
                };
            }
        }
        /// <summary>
        /// On load, MaskDetectionMode is assigned only when the stored or default text parses as a
        /// FacePropertyDetectionModes name or number. Otherwise it keeps its previous value.
        /// </summary>
        public IEnumerable<KeyValuePair<FacePropertyDetectionModes, string>> MaskDetectionOptionsList
        {
            get
            {
                return new List<KeyValuePair<FacePropertyDetectionModes, string>>
                {
                    new KeyValuePair<FacePropertyDetectionModes, string>(FacePropertyDetectionModes.REQUIRED, Resource.Required_Str),
                    new KeyValuePair<FacePropertyDetectionModes, string>(FacePropertyDetectionModes.DETECT, Resource.Detect_Str),
                    new KeyValuePair<FacePropertyDetectionModes, string>(FacePropertyDetectionModes.DO_NOT_DETECT, Resource.DoNotDetect_Str),
                };
            }
        }
        /// <summary>
        /// The mode chosen here also drives CaptureIdFirstEnabled (VERIFICATION) and
        /// IdentificationOptionsEnabled (IDENTIFICATION). NONE and BIOMETRIC_OR_ID enable neither.
        /// </summary>
        public IEnumerable<KeyValuePair<PeripheralConfigMode, string>> AuthenticationModeList
        {
            get
            {
                return new List<KeyValuePair<PeripheralConfigMode, string>>
                {
                    new KeyValuePair<PeripheralConfigMode, string>(PeripheralConfigMode.IDENTIFICATION, Resource.Identification_Str),
                    new KeyValuePair<PeripheralConfigMode, string>(PeripheralConfigMode.VERIFICATION, Resource.Verification_Str),
                    new KeyValuePair<PeripheralConfigMode, string>(PeripheralConfigMode.NONE, Resource.None_Str),
                    new KeyValuePair<PeripheralConfigMode, string>(PeripheralConfigMode.BIOMETRIC_OR_ID, Resource.IdentificationOrPass_Str)
                };
            }
        }
        /// <summary>
        /// These values are written into DefaultConfiguration.Events by the EventMode setter, not
        /// sent to the data service.
        /// </summary>
        public IEnumerable<KeyValuePair<PeripheralConfigEvent, string>> PeripheralConfigEventList
        {
            get
            {
                return new List<KeyValuePair<PeripheralConfigEvent, string>>
                {
                    new KeyValuePair<PeripheralConfigEvent, string>(PeripheralConfigEvent.ANY, Resource.Any_Str),
                    new KeyValuePair<PeripheralConfigEvent, string>(PeripheralConfigEvent.CHECKIN, Resource.CheckIn_Str),
                    new KeyValuePair<PeripheralConfigEvent, string>(PeripheralConfigEvent.CHECKOUT, Resource.CheckOut_Str)
                };
            }
        }
        /// <summary>
        /// Six modes. On load, LivenessMode is assigned even when parsing fails. In that case it
        /// receives default(LivenessMode), the enum's zero value.
        /// </summary>
        public IEnumerable<KeyValuePair<LivenessMode, string>> LivenessModesList
        {
            get
            {
                return new List<KeyValuePair<LivenessMode, string>>
                {
                    new KeyValuePair<LivenessMode, string>(LivenessMode.None, Resource.None_Str),
                    new KeyValuePair<LivenessMode, string>(LivenessMode.Passive, Resource.Passive_Str),
                    new KeyValuePair<LivenessMode, string>(LivenessMode.Active, Resource.Active_Str),
                    new KeyValuePair<LivenessMode, string>(LivenessMode.PassiveAndActive, Resource.PassiveAndActive_Str),
                    new KeyValuePair<LivenessMode, string>(LivenessMode.Simple, Resource.Simple_Str),
                    new KeyValuePair<LivenessMode, string>(LivenessMode.Custom, Resource.Custom_Str),
                };
            }
        }
        /// <summary>
        /// Sent to the service under FACE_TEMPLATE_SIZE as the enum name, for example "LARGE".
        /// </summary>
        public IEnumerable<KeyValuePair<FaceTemplateSize, string>> FaceTemplateSizeList
        {
            get
            {
                return new List<KeyValuePair<FaceTemplateSize, string>>
                {
                    new KeyValuePair<FaceTemplateSize, string>(FaceTemplateSize.MEDIUM, Resource.Medium_Str),
                    new KeyValuePair<FaceTemplateSize, string>(FaceTemplateSize.LARGE, Resource.Large_Str),
                };
            }
        }
        /// <summary>
        /// Sent to the service under the EVENTLOG_IMAGE_SIZE key, which is not named after the
        /// property.
        /// </summary>
        public IEnumerable<KeyValuePair<EventlogThumbnailSize, string>> EventlogThumbnailSizeList
        {
            get
            {
                return new List<KeyValuePair<EventlogThumbnailSize, string>>
                {
                    new KeyValuePair<EventlogThumbnailSize, string>(EventlogThumbnailSize.SMALL, Resource.Small_Str),
                    new KeyValuePair<EventlogThumbnailSize, string>(EventlogThumbnailSize.MEDIUM, Resource.Medium_Str),
                    new KeyValuePair<EventlogThumbnailSize, string>(EventlogThumbnailSize.ORIGINAL, Resource.Original_Str),
                };
            }
        }
        /// <summary>
        /// A copy of RegistrationInfo.ServiceSettings taken in the constructor. It holds the same
        /// items in a separate collection, so adding or removing entries here does not change the
        /// registration list.
        /// </summary>
        public ObservableCollection<ServiceSetting> ServiceSetting
        {
            get
            {
                return _serviceSetting;
            }
            set
            {
                SetProperty<ObservableCollection<ServiceSetting>>(ref _serviceSetting, value);
            }
        }
        /// <summary>
        /// Replaced as a whole by LoadExternalExecutables from the default peripheral
        /// configuration. RemoveExternalExecutable writes its contents back to that configuration.
        /// </summary>
        public ObservableCollection<ExternalExecutable> ExternalExecutableList
        {
            get
            {
                return _externalExecutableList;
            }
            set
            {
                SetProperty<ObservableCollection<ExternalExecutable>>(ref _externalExecutableList, value);
            }
        }
        /// <summary>
        /// The three password strings are copied from the PasswordBox controls by the changed
        /// commands, because a WPF PasswordBox does not offer its password for data binding.
        /// </summary>
        public string CurrentPassword
        {
            get
            {
                return _currentPassword;
            }
            set
            {
                SetProperty<string>(ref _currentPassword, value);
            }
        }
        public string ConfirmPassword
        {
            get
            {
                return _confirmPassword;
            }
            set
            {
                SetProperty<string>(ref _confirmPassword, value);
            }
        }
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                SetProperty<string>(ref _password, value);
            }
        }
        /// <summary>
        /// Shown under the password form. ValidatePassword and the change-password reply set it,
        /// and ClearPasswords resets it to empty.
        /// </summary>
        public string PasswordErrorMessage
        {
            get
            {
                return _passwordErrorMessage;
            }
            set
            {
                SetProperty<string>(ref _passwordErrorMessage, value);
            }
        }

        /// <summary>
        /// Every command is created inside the Standalone branch of the constructor. For any other
        /// service type, all of them stay null.
        /// </summary>
        public ICommand AddExternalExecutableCommand { get; set; }
        public ICommand RemoveExternalExecutableCommand { get; set; }
        public ICommand EditExternalExecutableCommand { get; set; }
        public ICommand CurrentPasswordChangedCommand { get; set; }
        public ICommand NewPasswordChangedCommand { get; set; }
        public ICommand ConfirmedPasswordChangedCommand { get; set; }
        public ICommand SavePasswordCommand { get; set; }
        public ICommand LoadedCommand { get; set; }
        public ICommand UnLoadedCommand { get; set; }
        /// <summary>
        /// Takes the ServiceSettingKey name of the slider that changed. OnSliderValueChanged uses
        /// it to pick which value to send.
        /// </summary>
        public ICommand SilderValueChangedCommand { get; set; }
        /// <summary>
        /// Everything except the two injected services comes from ContainerLocator.Container. Only
        /// a Standalone registration subscribes to replies, requests the device configuration,
        /// seeds the local values and creates the commands. Otherwise the view model keeps its
        /// field defaults.
        /// </summary>
        public SettingControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            _isInitializing = true;
            // Both defaults follow the rule in FaceQualityThreshold that a threshold of 0 means
            // detecting with a mask, since 40 pairs with false. A successful load reply replaces
            // both.
            _faceQualityThreshold = 40;
            _detectWithMask = false;
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            IContainerProvider container = ContainerLocator.Container;
            _clientInfo = container.Resolve<ClientInfo>();
            _adminService = container.Resolve<INCheckAdminService>();
            Settings = container.Resolve<INCheckSettings>().Settings;
            if (Settings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.Standalone)
            {
                // The subscription is made before ReadServiceSettings publishes, so the load reply
                // has a handler. ThreadOption.UIThread delivers replies on the UI thread, where
                // the bound properties are safe to set.
                _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Subscribe(OnDataServiceResponse, ThreadOption.UIThread);
                _isInitializing = true;
                // A null or empty registration list gives an empty collection. Otherwise the items
                // are copied into a new collection.
                if (Settings.RegistrationInfo.ServiceSettings == null || Settings.RegistrationInfo.ServiceSettings.Count == 0)
                    ServiceSetting = new ObservableCollection<ServiceSetting>();
                else
                    ServiceSetting = new ObservableCollection<ServiceSetting>(Settings.RegistrationInfo.ServiceSettings.ToList());
                // Publishes the LOAD_DEVICE_CONFIGURATIONS request, which becomes _currentRequest.
                // The service-side properties are filled in when the matching reply arrives.
                ReadServiceSettings();
                // Assigning the two TimeSpan properties runs their setters, which write the
                // seconds back into Settings.DefaultShift and reassign INCheckSettings.Settings.
                // For example, StartTimeSeconds 28800 becomes 08:00:00 and is written back as
                // 28800. With no default shift, both times stay TimeSpan.Zero and nothing is
                // written.
                Shift defaultShift = container.Resolve<INCheckSettings>().Settings.DefaultShift;
                if (defaultShift != null)
                {
                    DefaultShiftStartTime = TimeSpan.FromSeconds(defaultShift.StartTimeSeconds);
                    DefaultShiftEndTime = TimeSpan.FromSeconds(defaultShift.EndTimeSeconds);
                }
                AddExternalExecutableCommand = new DelegateCommand(AddExternalExecutable);
                RemoveExternalExecutableCommand = new DelegateCommand<object>(RemoveExternalExecutable);
                EditExternalExecutableCommand = new DelegateCommand<object>(EditExternalExecutable);
                // Starts the bound password strings as empty text rather than null, so
                // ValidatePassword sees empty values before the user has typed anything.
                Password = "";
                ConfirmPassword = "";
                CurrentPassword = "";
                // Read from the local settings rather than the service. The change-password reply
                // writes it back after a successful change.
                IsEmptyPasswordAllow = container.Resolve<INCheckSettings>().Settings.IsEmptyPasswordAllow;
                NewPasswordChangedCommand = new DelegateCommand<object>(NewPasswordChanged);
                ConfirmedPasswordChangedCommand = new DelegateCommand<object>(ConfirmedPasswordChanged);
                CurrentPasswordChangedCommand = new DelegateCommand<object>(CurrentPasswordChanged);
                SavePasswordCommand = new DelegateCommand(SavePassword);
                LoadedCommand = new DelegateCommand(Loaded);
                UnLoadedCommand = new DelegateCommand(Unloaded);
                SilderValueChangedCommand = new DelegateCommand<string>(OnSliderValueChanged);
                // Each assignment in this block runs a setter that writes the value into the same
                // DefaultConfiguration and reassigns the shared settings. The AuthenticationMode
                // assignment also refreshes the two enabled flags. A null DefaultConfiguration
                // leaves these properties at their defaults and ExternalExecutableList null.
                PeripheralConfiguration defaultConfiguration = container.Resolve<INCheckSettings>().Settings.RegistrationInfo.DeviceInfo.DefaultConfiguration;
                if (defaultConfiguration != null)
                {
                    AuthenticationMode = defaultConfiguration.Mode;
                    // A missing CaptureIdFirst counts as true. Null gives true, true gives true,
                    // and only an explicit false gives false.
                    CaptureIdFirst = (defaultConfiguration.CaptureIdFirst == null || defaultConfiguration.CaptureIdFirst.Value);
                    VerifyOnDuplicate = defaultConfiguration.VerifyOnDuplicate;
                    EventMode = defaultConfiguration.Events;
                    // Set to an empty collection first, then replaced by the copy that
                    // LoadExternalExecutables builds.
                    ExternalExecutableList = new ObservableCollection<ExternalExecutable>();
                    LoadExternalExecutables();
                }
                // Seeded from the local registration info. A successful load reply replaces it
                // with the service's DUPLICATE_EVENT_TIMEOUT value.
                InOutTimeInterval = container.Resolve<INCheckSettings>().Settings.RegistrationInfo.DuplicateEventTimeout;
            }
        }

        /// <summary>
        /// Most slider-bound properties only store their value in their setters, and this handler
        /// is what sends them to the service. The key is compared with each ServiceSettingKey name,
        /// and the matching property's current value is published as text. An unknown key sends
        /// nothing. Example: key "MAX_FACE_YAW" with MaximumFaceYaw "30" publishes Key
        /// MAX_FACE_YAW, Value "30".
        /// </summary>
        private void OnSliderValueChanged(string settingKey)
        {
            if (settingKey == ServiceSettingKey.HAT_DETECTION_THRESHOLD.ToString())
                UpdateServiceSetting(new ServiceSetting()
                {
                    Key = ServiceSettingKey.HAT_DETECTION_THRESHOLD.ToString(),
                    Value = HatDetectionThreshold.ToString()
                });
            if (settingKey == ServiceSettingKey.IRIS_QUALITY.ToString())
                UpdateServiceSetting(new ServiceSetting()
                {
                    Key = ServiceSettingKey.IRIS_QUALITY.ToString(),
                    Value = IrisQualityThreshold.ToString()
                });
            if (settingKey == ServiceSettingKey.FINGER_QUALITY.ToString())
                UpdateServiceSetting(new ServiceSetting()
                {
                    Key = ServiceSettingKey.FINGER_QUALITY.ToString(),
                    Value = FingerQualityThreshold.ToString()
                });
            // FaceQualityThreshold already publishes from its own setter, so a slider change to it
            // sends this key twice: once on assignment and once here.
            if (settingKey == ServiceSettingKey.FACE_QUALITY.ToString())
                UpdateServiceSetting(new ServiceSetting()
                {
                    Key = ServiceSettingKey.FACE_QUALITY.ToString(),
                    Value = FaceQualityThreshold.ToString()
                });
            if (settingKey == ServiceSettingKey.FACE_CONFIDENCE.ToString())
                UpdateServiceSetting(new ServiceSetting()
                {
                    Key = ServiceSettingKey.FACE_CONFIDENCE.ToString(),
                    Value = FaceConfidenceThreshold.ToString()
                });
            if (settingKey == ServiceSettingKey.ENROLLMENT_ACCURACY.ToString())
                UpdateServiceSetting(new ServiceSetting()
                {
                    Key = ServiceSettingKey.ENROLLMENT_ACCURACY.ToString(),
                    Value = EnrollmentAccuracy.ToString()
                });
            if (settingKey == ServiceSettingKey.VERIFICATION_ACCURACY.ToString())
                UpdateServiceSetting(new ServiceSetting()
                {
                    Key = ServiceSettingKey.VERIFICATION_ACCURACY.ToString(),
                    Value = VerificationAccuracy.ToString()
                });
            if (settingKey == ServiceSettingKey.RECOGNITION_ACCURACY.ToString())
                UpdateServiceSetting(new ServiceSetting()
                {
                    Key = ServiceSettingKey.RECOGNITION_ACCURACY.ToString(),
                    Value = RecognitionAccuracy.ToString()
                });
            if (settingKey == ServiceSettingKey.FACE_LIVENESS_THRESHOLD.ToString())
                UpdateServiceSetting(new ServiceSetting()
                {
                    Key = ServiceSettingKey.FACE_LIVENESS_THRESHOLD.ToString(),
                    Value = LivenessTreshold.ToString()
                });
            if (settingKey == ServiceSettingKey.MASK_DETECTION_THRESHOLD.ToString())
                UpdateServiceSetting(new ServiceSetting()
                {
                    Key = ServiceSettingKey.MASK_DETECTION_THRESHOLD.ToString(),
                    Value = MaskDetectionThreshold.ToString()
                });
            if (settingKey == ServiceSettingKey.MAX_FACE_YAW.ToString())
                UpdateServiceSetting(new ServiceSetting()
                {
                    Key = ServiceSettingKey.MAX_FACE_YAW.ToString(),
                    Value = MaximumFaceYaw.ToString()
                });
            // The duplicate timeout is also copied into the in-memory RegistrationInfo before it
            // is sent. Settings is not reassigned to INCheckSettings on this path.
            if (settingKey == ServiceSettingKey.DUPLICATE_EVENT_TIMEOUT.ToString())
            {
                Settings.RegistrationInfo.DuplicateEventTimeout = InOutTimeInterval;
                UpdateServiceSetting(new ServiceSetting()
                {
                    Key = ServiceSettingKey.DUPLICATE_EVENT_TIMEOUT.ToString(),
                    Value = InOutTimeInterval.ToString()
                });
            }
        }

        /// <summary>
        /// Ends the initialization window. From here on, each guarded setter publishes an update
        /// whenever it is assigned, including assignments made by a reply that is handled after
        /// this point.
        /// </summary>
        private void Loaded()
        {
            _isInitializing = false;
        }

        /// <summary>
        /// The subscription is made only in the constructor, so once this runs the instance
        /// receives no further replies.
        /// </summary>
        private void Unloaded()
        {
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Unsubscribe(OnDataServiceResponse);
        }

        /// <summary>
        /// Receives every data-service reply but acts only on the one equal to _currentRequest,
        /// then branches on its Operation. Each branch casts Response with as. A reply of another
        /// type gives null, the StatusCode read throws, and that branch's catch logs it. It is
        /// async void so the success dialog can be awaited without blocking.
        /// </summary>
        private async void OnDataServiceResponse(NCheckDataServicePayload payload)
        {
            try
            {
                // A null payload throws here and is logged by the outer catch.
                if (payload.Equals(_currentRequest))
                {
                    if (payload.Operation == NCheckOperation.LOAD_DEVICE_CONFIGURATIONS)
                    {
                        try
                        {
                            // Each setting below is looked up by its ServiceSettingKey name. When
                            // the service omits a key, DeviceSettingsUtils.GetDefaultValueFor
                            // supplies the text instead. If a duplicate key is present, the first
                            // match wins.
                            NCheckResponse<List<ServiceSetting>> response = payload.Response as NCheckResponse<List<ServiceSetting>>;
                            // Any status other than SUCCESS leaves every property at its current
                            // value, and nothing is logged for it.
                            if (response.StatusCode == NCheckResponseStatus.SUCCESS)
                            {
                                List<ServiceSetting> settings = response.ReturnValue;
                                ServiceSetting allowWithoutBiometricsSetting = settings
                                    .Where(x => x.Key == ServiceSettingKey.ALLOW_WITHOUT_BIOMETRIC.ToString())
                                    .FirstOrDefault();
                                // bool.TryParse accepts "true" or "false" in any letter case, with
                                // surrounding white space. Anything else, such as "1" or "yes",
                                // makes the result false, and false is assigned.
                                bool result = default;
                                if (allowWithoutBiometricsSetting != null)
                                {
                                    bool.TryParse(allowWithoutBiometricsSetting.Value, out result);
                                    AllowWithoutBiometrics = result;
                                }
                                else
                                {
                                    bool.TryParse(DeviceSettingsUtils.GetDefaultValueFor(ServiceSettingKey.ALLOW_WITHOUT_BIOMETRIC), out result);
                                    AllowWithoutBiometrics = result;
                                }
                                // The same present-or-default pattern repeats for each key.
                                // Boolean results go straight into the guarded setters, which stay
                                // silent while _isInitializing is true.
                                ServiceSetting licenseSetting = settings
                                    .Where(x => x.Key == ServiceSettingKey.LICENSE_ENABLED.ToString())
                                    .FirstOrDefault();
                                bool isLicenseEnabled = false;
                                if (licenseSetting != null)
                                {
                                    bool.TryParse(licenseSetting.Value, out isLicenseEnabled);
                                    IsLicenseEnabled = isLicenseEnabled;
                                }
                                else
                                {
                                    bool.TryParse(DeviceSettingsUtils.GetDefaultValueFor(ServiceSettingKey.LICENSE_ENABLED), out isLicenseEnabled);
                                    IsLicenseEnabled = isLicenseEnabled;
                                }
                                ServiceSetting resultDialogTimeoutSetting = settings
                                    .Where(x => x.Key == ServiceSettingKey.RESULT_DIALOG_TIMEOUT.ToString())
                                    .FirstOrDefault();
                                if (resultDialogTimeoutSetting != null)
                                {
                                    // Kept as raw text without parsing. Any validation of the
                                    // timeout is left to the receiving side.
                                    ResultDialogTimeout = resultDialogTimeoutSetting.Value;
                                }
                                else
                                {
                                    ResultDialogTimeout = DeviceSettingsUtils.GetDefaultValueFor(ServiceSettingKey.RESULT_DIALOG_TIMEOUT);
                                }
                                ServiceSetting livenessModeSetting = settings
                                    .Where(x => x.Key == ServiceSettingKey.FACE_LIVENESS_MODE.ToString())
                                    .FirstOrDefault();
                                // Unlike the mask, template-size, capture-type and thumbnail
                                // blocks, this one assigns the result even when parsing fails.
                                LivenessMode livenessMode = LivenessMode.None;
                                if (livenessModeSetting != null)
                                {
                                    // Enum.TryParse without ignoreCase is case-sensitive and also
                                    // accepts numeric text. So "Passive" parses, "passive" does
                                    // not, and "2" yields the value 2 whether or not a member has
                                    // that value.
                                    System.Enum.TryParse<LivenessMode>(livenessModeSetting.Value, out livenessMode);
                                    LivenessMode = livenessMode;
                                }
                                else
                                {
                                    System.Enum.TryParse<LivenessMode>(DeviceSettingsUtils.GetDefaultValueFor(ServiceSettingKey.FACE_LIVENESS_MODE), out livenessMode);
                                    LivenessMode = livenessMode;
                                }
                                ServiceSetting livenessThresholdSetting = settings
                                    .Where(x => x.Key == ServiceSettingKey.FACE_LIVENESS_THRESHOLD.ToString())
                                    .FirstOrDefault();
                                if (livenessThresholdSetting != null)
                                {
                                    // Threshold-style values stay as strings, and
                                    // OnSliderValueChanged sends them back unchanged.
                                    LivenessTreshold = livenessThresholdSetting.Value;
                                }
                                else
                                {
                                    LivenessTreshold = DeviceSettingsUtils.GetDefaultValueFor(ServiceSettingKey.FACE_LIVENESS_THRESHOLD);
                                }
                                ServiceSetting maskThresholdSetting = settings
                                    .Where(x => x.Key == ServiceSettingKey.MASK_DETECTION_THRESHOLD.ToString())
                                    .FirstOrDefault();
                                if (maskThresholdSetting != null)
                                {
                                    MaskDetectionThreshold = maskThresholdSetting.Value;
                                }
                                else
                                {
                                    MaskDetectionThreshold = DeviceSettingsUtils.GetDefaultValueFor(ServiceSettingKey.MASK_DETECTION_THRESHOLD);
                                }
                                ServiceSetting faceYawSetting = settings.Where(x => x.Key == ServiceSettingKey.MAX_FACE_YAW.ToString()).FirstOrDefault();
                                if (faceYawSetting != null)
                                {
                                    MaximumFaceYaw = faceYawSetting.Value;
                                }
                                else
                                {
                                    MaximumFaceYaw = DeviceSettingsUtils.GetDefaultValueFor(ServiceSettingKey.MAX_FACE_YAW);
                                }
                                ServiceSetting maskModeSetting = settings.Where(x => x.Key == ServiceSettingKey.MASK_DETECTION_MODE.ToString()).FirstOrDefault();
                                // The starting value matters only for the out variable.
                                // MaskDetectionMode is assigned only inside the successful-parse
                                // branch, so a bad value keeps the property's previous setting.
                                FacePropertyDetectionModes maskMode = FacePropertyDetectionModes.DO_NOT_DETECT;
                                if (maskModeSetting != null)
                                {
                                    if (Enum.TryParse<FacePropertyDetectionModes>(maskModeSetting.Value, out maskMode)) MaskDetectionMode = maskMode;
                                }
                                else
                                {
                                    if (Enum.TryParse<FacePropertyDetectionModes>(DeviceSettingsUtils.GetDefaultValueFor(ServiceSettingKey.MASK_DETECTION_MODE), out maskMode)) MaskDetectionMode = maskMode;
                                }
                                ServiceSetting templateSizeSetting = settings
                                    .Where(x => x.Key == ServiceSettingKey.FACE_TEMPLATE_SIZE.ToString())
                                    .FirstOrDefault();
                                // Here too, FaceTemplateSize is assigned only on a successful
                                // parse. MEDIUM is not forced when the text is unreadable.
                                FaceTemplateSize templateSize = FaceTemplateSize.MEDIUM;
                                if (templateSizeSetting != null)
                                {
                                    if (Enum.TryParse<FaceTemplateSize>(templateSizeSetting.Value, out templateSize)) FaceTemplateSize = templateSize;
                                }
                                else
                                {
                                    if (Enum.TryParse<FaceTemplateSize>(DeviceSettingsUtils.GetDefaultValueFor(ServiceSettingKey.FACE_TEMPLATE_SIZE), out templateSize)) FaceTemplateSize = templateSize;
                                }
                                ServiceSetting identificationSetting = settings
                                    .Where(x => x.Key == ServiceSettingKey.RECOGNITION_ACCURACY.ToString())
                                    .FirstOrDefault();
                                if (identificationSetting != null)
                                {
                                    RecognitionAccuracy = identificationSetting.Value;
                                }
                                else
                                {
                                    RecognitionAccuracy = DeviceSettingsUtils.GetDefaultValueFor(ServiceSettingKey.RECOGNITION_ACCURACY);
                                }
                                ServiceSetting verificationSetting = settings
                                    .Where(x => x.Key == ServiceSettingKey.VERIFICATION_ACCURACY.ToString())
                                    .FirstOrDefault();
                                if (verificationSetting != null)
                                {
                                    VerificationAccuracy = verificationSetting.Value;
                                }
                                else
                                {
                                    VerificationAccuracy = DeviceSettingsUtils.GetDefaultValueFor(ServiceSettingKey.VERIFICATION_ACCURACY);
                                }
                                ServiceSetting enrollmentSetting = settings
                                    .Where(x => x.Key == ServiceSettingKey.ENROLLMENT_ACCURACY.ToString())
                                    .FirstOrDefault();
                                if (enrollmentSetting != null)
                                {
                                    EnrollmentAccuracy = enrollmentSetting.Value;
                                }
                                else
                                {
                                    EnrollmentAccuracy = DeviceSettingsUtils.GetDefaultValueFor(ServiceSettingKey.ENROLLMENT_ACCURACY);
                                }
                                ServiceSetting faceConfidenceSetting = settings
                                    .Where(x => x.Key == ServiceSettingKey.FACE_CONFIDENCE.ToString())
                                    .FirstOrDefault();
                                if (faceConfidenceSetting != null)
                                {
                                    FaceConfidenceThreshold = faceConfidenceSetting.Value;
                                }
                                else
                                {
                                    FaceConfidenceThreshold = DeviceSettingsUtils.GetDefaultValueFor(ServiceSettingKey.FACE_CONFIDENCE);
                                }
                                ServiceSetting faceQualitySetting = settings
                                    .Where(x => x.Key == ServiceSettingKey.FACE_QUALITY.ToString())
                                    .FirstOrDefault();
                                // One TryParse covers both the stored text and the default.
                                // Unparsable text gives 0, and assigning 0 turns DetectWithMask on
                                // through the FaceQualityThreshold setter. Example: "40" gives 40
                                // with DetectWithMask false, while "abc" gives 0 with
                                // DetectWithMask true. That setter also publishes FACE_QUALITY
                                // whatever _isInitializing is.
                                int faceQuality = 0;
                                int.TryParse(faceQualitySetting != null ? faceQualitySetting.Value : DeviceSettingsUtils.GetDefaultValueFor(ServiceSettingKey.FACE_QUALITY), out faceQuality);
                                FaceQualityThreshold = faceQuality;
                                ServiceSetting hatDetectionSetting = settings
                                    .Where(x => x.Key == ServiceSettingKey.ENABLE_HAT_DETECTION.ToString())
                                    .FirstOrDefault();
                                bool enableHatDetection = false;
                                if (hatDetectionSetting != null)
                                {
                                    bool.TryParse(hatDetectionSetting.Value, out enableHatDetection);
                                    EnableHatDetection = enableHatDetection;
                                }
                                else
                                {
                                    bool.TryParse(DeviceSettingsUtils.GetDefaultValueFor(ServiceSettingKey.ENABLE_HAT_DETECTION), out enableHatDetection);
                                    EnableHatDetection = enableHatDetection;
                                }
                                ServiceSetting hatThresholdSetting = settings
                                    .Where(x => x.Key == ServiceSettingKey.HAT_DETECTION_THRESHOLD.ToString())
                                    .FirstOrDefault();
                                if (hatThresholdSetting != null)
                                {
                                    HatDetectionThreshold = hatThresholdSetting.Value;
                                }
                                else
                                {
                                    HatDetectionThreshold = DeviceSettingsUtils.GetDefaultValueFor(ServiceSettingKey.HAT_DETECTION_THRESHOLD);
                                }
                                // The HIDE_USERLIST key supplies the HideRecentEventList property.
                                ServiceSetting hideRecentEventsSetting = settings
                                    .Where(x => x.Key == ServiceSettingKey.HIDE_USERLIST.ToString())
                                    .FirstOrDefault();
                                bool hideRecentEventList = false;
                                if (hideRecentEventsSetting != null)
                                {
                                    bool.TryParse(hideRecentEventsSetting.Value, out hideRecentEventList);
                                    HideRecentEventList = hideRecentEventList;
                                }
                                else
                                {
                                    bool.TryParse(DeviceSettingsUtils.GetDefaultValueFor(ServiceSettingKey.HIDE_USERLIST), out hideRecentEventList);
                                    HideRecentEventList = hideRecentEventList;
                                }
                                ServiceSetting manualCaptureSetting = settings
                                    .Where(x => x.Key == ServiceSettingKey.MANUAL_CAPTURE_START.ToString())
                                    .FirstOrDefault();
                                bool manualCaptureStart = false;
                                if (manualCaptureSetting != null)
                                {
                                    bool.TryParse(manualCaptureSetting.Value, out manualCaptureStart);
                                    ManualCaptureStart = manualCaptureStart;
                                }
                                else
                                {
                                    bool.TryParse(DeviceSettingsUtils.GetDefaultValueFor(ServiceSettingKey.MANUAL_CAPTURE_START), out manualCaptureStart);
                                    ManualCaptureStart = manualCaptureStart;
                                }
                                ServiceSetting manualCaptureOptionSetting = settings
                                    .Where(x => x.Key == ServiceSettingKey.MANUAL_CAPTURE_START_TYPE.ToString())
                                    .FirstOrDefault();
                                // The result lands in ManalCaptureStartOption, and only when the
                                // text parses.
                                ManualCaptureStartTypes manualCaptureOption = ManualCaptureStartTypes.CHECK_IN_CHECKOUT_SELECTION;
                                if (manualCaptureOptionSetting != null)
                                {
                                    if (Enum.TryParse<ManualCaptureStartTypes>(manualCaptureOptionSetting.Value, out manualCaptureOption)) ManalCaptureStartOption = manualCaptureOption;
                                }
                                else
                                {
                                    if (Enum.TryParse<ManualCaptureStartTypes>(DeviceSettingsUtils.GetDefaultValueFor(ServiceSettingKey.MANUAL_CAPTURE_START_TYPE), out manualCaptureOption)) ManalCaptureStartOption = manualCaptureOption;
                                }
                                ServiceSetting fingerQualitySetting = settings
                                    .Where(x => x.Key == ServiceSettingKey.FINGER_QUALITY.ToString())
                                    .FirstOrDefault();
                                if (fingerQualitySetting != null)
                                {
                                    FingerQualityThreshold = fingerQualitySetting.Value;
                                }
                                else
                                {
                                    FingerQualityThreshold = DeviceSettingsUtils.GetDefaultValueFor(ServiceSettingKey.FINGER_QUALITY);
                                }
                                ServiceSetting irisQualitySetting = settings
                                    .Where(x => x.Key == ServiceSettingKey.IRIS_QUALITY.ToString())
                                    .FirstOrDefault();
                                if (irisQualitySetting != null)
                                {
                                    IrisQualityThreshold = irisQualitySetting.Value;
                                }
                                else
                                {
                                    IrisQualityThreshold = DeviceSettingsUtils.GetDefaultValueFor(ServiceSettingKey.IRIS_QUALITY);
                                }
                                ServiceSetting thumbnailSizeSetting = settings.Where(x => x.Key == ServiceSettingKey.EVENTLOG_IMAGE_SIZE.ToString()).FirstOrDefault();
                                // Only a successful parse reaches the EventlogThumbnailSize
                                // setter. SMALL is just the out variable's starting value.
                                EventlogThumbnailSize thumbnailSize = EventlogThumbnailSize.SMALL;
                                if (thumbnailSizeSetting != null)
                                {
                                    if (Enum.TryParse<EventlogThumbnailSize>(thumbnailSizeSetting.Value, out thumbnailSize)) EventlogThumbnailSize = thumbnailSize;
                                }
                                else
                                {
                                    if (Enum.TryParse<EventlogThumbnailSize>(DeviceSettingsUtils.GetDefaultValueFor(ServiceSettingKey.EVENTLOG_IMAGE_SIZE), out thumbnailSize)) EventlogThumbnailSize = thumbnailSize;
                                }
                                ServiceSetting highSpeedSetting = settings
                                    .Where(x => x.Key == ServiceSettingKey.HIGH_SPEED_FACE_DETECTION.ToString())
                                    .FirstOrDefault();
                                bool isHighSpeed = false;
                                if (highSpeedSetting != null)
                                {
                                    bool.TryParse(highSpeedSetting.Value, out isHighSpeed);
                                    IsHighSpeedFaceDetectionEnabled = isHighSpeed;
                                }
                                else
                                {
                                    bool.TryParse(DeviceSettingsUtils.GetDefaultValueFor(ServiceSettingKey.HIGH_SPEED_FACE_DETECTION), out isHighSpeed);
                                    IsHighSpeedFaceDetectionEnabled = isHighSpeed;
                                }
                                ServiceSetting kioskModeSetting = settings
                                    .Where(x => x.Key == ServiceSettingKey.KIOSK_MODE_ENABLED.ToString())
                                    .FirstOrDefault();
                                bool isKioskModeEnabled = false;
                                if (kioskModeSetting != null)
                                {
                                    bool.TryParse(kioskModeSetting.Value, out isKioskModeEnabled);
                                    IsKioskModeEnabled = isKioskModeEnabled;
                                }
                                else
                                {
                                    bool.TryParse(DeviceSettingsUtils.GetDefaultValueFor(ServiceSettingKey.KIOSK_MODE_ENABLED), out isKioskModeEnabled);
                                    IsKioskModeEnabled = isKioskModeEnabled;
                                }
                                ServiceSetting kioskExitCodeSetting = settings
                                    .Where(x => x.Key == ServiceSettingKey.KIOSK_MODE_EXIT_CODE.ToString())
                                    .FirstOrDefault();
                                if (kioskExitCodeSetting != null)
                                {
                                    KioskModeExitCode = kioskExitCodeSetting.Value;
                                }
                                else
                                {
                                    KioskModeExitCode = DeviceSettingsUtils.GetDefaultValueFor(ServiceSettingKey.KIOSK_MODE_EXIT_CODE);
                                }
                                ServiceSetting duplicateTimeoutSetting = settings
                                    .Where(x => x.Key == ServiceSettingKey.DUPLICATE_EVENT_TIMEOUT.ToString())
                                    .FirstOrDefault();
                                // The initial 3 does not survive parsing. int.TryParse sets
                                // duplicateTimeout to 0 when the text is not a whole number, and
                                // that 0 is assigned. Example: "5" gives 5, while "5s" gives 0.
                                int duplicateTimeout = 3;
                                if (duplicateTimeoutSetting != null)
                                {
                                    int.TryParse(duplicateTimeoutSetting.Value, out duplicateTimeout);
                                    InOutTimeInterval = duplicateTimeout;
                                }
                                else
                                {
                                    int.TryParse(DeviceSettingsUtils.GetDefaultValueFor(ServiceSettingKey.DUPLICATE_EVENT_TIMEOUT), out duplicateTimeout);
                                    InOutTimeInterval = duplicateTimeout;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Properties assigned before the failure keep their new values, and
                            // the remaining ones keep their old values.
                            Logger.Error(ex);
                        }
                    }
                    if (payload.Operation == NCheckOperation.UPDATE_DEVICE_CONFIGURATIONS)
                    {
                        try
                        {
                            // The service is expected to return the updated setting as
                            // ReturnValue. A success with a null ReturnValue is logged as a
                            // failure.
                            NCheckResponse<ServiceSetting> response = payload.Response as NCheckResponse<ServiceSetting>;
                            if (response.StatusCode == NCheckResponseStatus.SUCCESS && response.ReturnValue != null)
                            {
                                Logger.Info("Successfully updated device configurations");
                                // Only a client whose Application name equals the STANDARD client
                                // name updates the local copy. string.Compare returns 0 when the
                                // two names are equal under a culture-sensitive, case-sensitive
                                // comparison.
                                if (string.Compare(_clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.STANDARD)) == 0)
                                {
                                    List<ServiceSetting> serviceSettings = Settings.RegistrationInfo.ServiceSettings;
                                    // Both conditions must hold, so only a KIOSK_MODE_ENABLED
                                    // reply changes the stored list, and replies for other keys
                                    // leave it untouched. A null ServiceSettings list throws here,
                                    // and the catch below logs it.
                                    var storedSetting = serviceSettings.Where(x => x.Key == ServiceSettingKey.KIOSK_MODE_ENABLED.ToString() && x.Key == response.ReturnValue.Key).FirstOrDefault();
                                    if (storedSetting != null)
                                    {
                                        storedSetting.Value = response.ReturnValue.Value;
                                        // Assigns the same object back to INCheckSettings. This is
                                        // the pattern the class uses everywhere to hand local
                                        // changes to the shared settings.
                                        ContainerLocator.Container.Resolve<INCheckSettings>().Settings = _settings;
                                    }
                                }
                            }
                            else
                            {
                                Logger.Error("Failed to update device configurations");
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex);
                        }
                    }
                    if (payload.Operation == NCheckOperation.CHANGE_ADMIN_PASSWORD)
                    {
                        try
                        {
                            NCheckResponse<bool> response = payload.Response as NCheckResponse<bool>;
                            if (response.StatusCode == NCheckResponseStatus.SUCCESS)
                            {
                                // The boxes and strings are emptied before the dialog opens, so
                                // the form is already blank while the success message shows.
                                ClearPasswords();
                                MessageUserControl messageControl = new MessageUserControl();
                                messageControl.DataContext = new MessageUserControlViewModel
                                {
                                    Message = NCheck.Core.Resources.Resource.PasswordChangedSuccessfully_Str
                                };
                                // Execution resumes after the "RootDialog" host closes the
                                // message. Only then is IsEmptyPasswordAllow copied into the
                                // settings and handed back to INCheckSettings. The other statuses
                                // leave the settings unchanged.
                                var dialogResult = await DialogHost.Show(messageControl, "RootDialog", OnPasswordDialogClosing);
                                _settings.IsEmptyPasswordAllow = IsEmptyPasswordAllow;
                                ContainerLocator.Container.Resolve<INCheckSettings>().Settings = _settings;
                            }
                            else if (response.StatusCode == NCheckResponseStatus.INCORRECT_PASSWORD)
                            {
                                // On a wrong current password the typed values are not cleared.
                                // Only the message changes.
                                Logger.Error(response.StatusDescription);
                                PasswordErrorMessage = NCheck.Core.Resources.Resource.InvalidPassword_Str;
                            }
                            else
                            {
                                Logger.Error(response.StatusDescription);
                                PasswordErrorMessage = NCheck.Core.Resources.Resource.ErrorOccurredWhileChangingPassword_Str;
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached for failures outside the per-operation try blocks, such as a null
                // payload in the Equals call above.
                Logger.Error("Error in AdminAPICallResponseReceived");
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Registered as the closing handler of the success dialog. It does nothing, so the dialog
        /// closes without interference.
        /// </summary>
        private void OnPasswordDialogClosing(object sender, DialogClosingEventArgs e)
        {
        }

        /// <summary>
        /// Starts the load exchange. The reply is applied in the LOAD_DEVICE_CONFIGURATIONS branch
        /// of OnDataServiceResponse.
        /// </summary>
        private void ReadServiceSettings()
        {
            _currentRequest = new NCheckDataServicePayload
            {
                Operation = NCheckOperation.LOAD_DEVICE_CONFIGURATIONS
            };
            _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(_currentRequest);
        }

        /// <summary>
        /// Sends one key/value pair and makes it the tracked request. If several updates are sent
        /// in quick succession, only the last one is matched against replies. Earlier replies are
        /// skipped unless they compare equal to it.
        /// </summary>
        private void UpdateServiceSetting(ServiceSetting setting)
        {
            _currentRequest = new NCheckDataServicePayload
            {
                Operation = NCheckOperation.UPDATE_DEVICE_CONFIGURATIONS,
                Request = setting
            };
            _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(_currentRequest);
        }

        /// <summary>
        /// Checks only the new password. The current password is sent without any local check.
        /// Returns false with a message on the first rule that fails, in this order: empty, fewer
        /// than three characters after trimming, confirmation missing or different. Example: "abc"
        /// with confirmation "ABC" fails, because string.Equals is ordinal and case-sensitive.
        /// </summary>
        private bool ValidatePassword()
        {
            if (string.IsNullOrEmpty(Password))
            {
                PasswordErrorMessage = NCheck.Core.Resources.Resource.PasswordCannotBeEmpty_Str;
                return false;
            }
            // Trimming applies only to this length check. Example: "  ab " trims to "ab" (length
            // 2) and is rejected, while " abc " passes and is sent with its spaces.
            if (Password.Trim().Length < 3)
            {
                PasswordErrorMessage = NCheck.Core.Resources.Resource.PasswordMustHaveAtleastThreeCharacters_Str;
                return false;
            }
            if (string.IsNullOrEmpty(ConfirmPassword) || !Password.Equals(ConfirmPassword))
            {
                PasswordErrorMessage = NCheck.Core.Resources.Resource.ConfirmPassword_Str;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Empties both the bound strings and the PasswordBox controls. The null-conditional calls
        /// skip any box whose changed command has not run yet.
        /// </summary>
        private void ClearPasswords()
        {
            PasswordErrorMessage = "";
            CurrentPassword = "";
            Password = "";
            ConfirmPassword = "";
            _newPasswordBox?.Clear();
            _confirmPasswordBox?.Clear();
            _currentPasswordBox?.Clear();
        }

        /// <summary>
        /// There are two paths. With IsEmptyPasswordAllow false, the new password must pass
        /// ValidatePassword, and nothing is sent if it fails. With it true, validation is skipped
        /// and empty strings are sent with useEmptyPassword true. Either way the reply is handled
        /// in the CHANGE_ADMIN_PASSWORD branch.
        /// </summary>
        private void SavePassword()
        {
            if (!IsEmptyPasswordAllow)
            {
                if (ValidatePassword())
                {
                    Dictionary<string, object> parameters = new Dictionary<string, object>();
                    parameters.Add("currentPassword", CurrentPassword);
                    parameters.Add("password", Password);
                    parameters.Add("useEmptyPassword", false);
                    // Replacing _currentRequest means a load or update reply still pending at this
                    // point is ignored when it arrives, unless it compares equal.
                    _currentRequest = new NCheckDataServicePayload
                    {
                        ParameterMap = parameters,
                        Operation = NCheckOperation.CHANGE_ADMIN_PASSWORD
                    };
                    _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(_currentRequest);
                }
            }
            else
            {
                // The empty-password path ignores whatever is typed in the boxes.
                Dictionary<string, object> emptyParameters = new Dictionary<string, object>();
                emptyParameters.Add("currentPassword", "");
                emptyParameters.Add("password", "");
                emptyParameters.Add("useEmptyPassword", true);
                _currentRequest = new NCheckDataServicePayload
                {
                    ParameterMap = emptyParameters,
                    Operation = NCheckOperation.CHANGE_ADMIN_PASSWORD
                };
                _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(_currentRequest);
            }
        }

        /// <summary>
        /// The command parameter is the PasswordBox itself, not its text. A non-PasswordBox
        /// argument makes the cast throw InvalidCastException. A null argument is stored as null
        /// and CurrentPassword stays unchanged.
        /// </summary>
        private void CurrentPasswordChanged(object passwordBox)
        {
            _currentPasswordBox = (PasswordBox)passwordBox;
            if (_currentPasswordBox != null)
            {
                CurrentPassword = _currentPasswordBox.Password;
            }
        }

        private void ConfirmedPasswordChanged(object passwordBox)
        {
            // Keeps the latest control so ClearPasswords can empty it after a successful change.
            _confirmPasswordBox = (PasswordBox)passwordBox;
            if (_confirmPasswordBox != null)
            {
                ConfirmPassword = _confirmPasswordBox.Password;
            }
        }
        private void NewPasswordChanged(object passwordBox)
        {
            // Same pattern for the new-password box, which feeds Password for ValidatePassword and
            // SavePassword.
            _newPasswordBox = (PasswordBox)passwordBox;
            if (_newPasswordBox != null)
            {
                Password = _newPasswordBox.Password;
            }
        }

        /// <summary>
        /// A null argument is ignored. Otherwise the dialog works on the passed executable through
        /// its own view model. When the dialog closes, OnExternalExecutableDialogClosing reloads
        /// the list from settings, so the list shows what is stored at that moment.
        /// </summary>
        private async void EditExternalExecutable(object obj)
        {
            ExternalExecutable executable = (ExternalExecutable)obj;
            if (executable != null)
            {
                try
                {
                    UpdateExternalExecutableUserControl dialogControl = new UpdateExternalExecutableUserControl();
                    dialogControl.DataContext = new UpdateExternalExecutableUserControlViewModel(_regionManager, _eventAggregator, executable);
                    // DialogHost.Show completes when the "RootDialog" host closes the dialog. The
                    // returned result is not used.
                    var dialogResult = await DialogHost.Show(dialogControl, "RootDialog", OnExternalExecutableDialogClosing);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            }
        }
        /// <summary>
        /// Replaces the collection object rather than its items, so the ExternalExecutableList
        /// setter raises a change notification for the bound list. It reads through INCheckSettings
        /// on each call. ToList throws ArgumentNullException if the stored list is null, and the
        /// dialog-closing handler catches and logs that.
        /// </summary>
        private void LoadExternalExecutables()
        {
            ExternalExecutableList = new ObservableCollection<ExternalExecutable>(ContainerLocator.Container.Resolve<INCheckSettings>().Settings.RegistrationInfo.DeviceInfo.DefaultConfiguration.ExternalExecutableList.ToList());
        }

        /// <summary>
        /// Removes the item by equality from the bound collection, copies the remaining items into
        /// DefaultConfiguration, and hands Settings back to INCheckSettings. Removing an item that
        /// is not present still rewrites the stored list with unchanged contents.
        /// </summary>
        private void RemoveExternalExecutable(object obj)
        {
            ExternalExecutable executable = (ExternalExecutable)obj;
            if (executable != null)
            {
                ExternalExecutableList.Remove(executable);
                Settings.RegistrationInfo.DeviceInfo.DefaultConfiguration.ExternalExecutableList = ExternalExecutableList.ToList();
                ContainerLocator.Container.Resolve<INCheckSettings>().Settings = Settings;
            }
        }

        /// <summary>
        /// Opens the same dialog as Edit, but passes null where Edit passes the selected
        /// executable. The list is reloaded from settings when the dialog closes.
        /// </summary>
        private async void AddExternalExecutable()
        {
            try
            {
                UpdateExternalExecutableUserControl dialogControl = new UpdateExternalExecutableUserControl();
                dialogControl.DataContext = new UpdateExternalExecutableUserControlViewModel(_regionManager, _eventAggregator, null);
                var dialogResult = await DialogHost.Show(dialogControl, "RootDialog", OnExternalExecutableDialogClosing);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Runs whenever the add or edit dialog closes. It does not cancel the close or read the
        /// dialog's result, and a reload failure is only logged.
        /// </summary>
        private void OnExternalExecutableDialogClosing(object sender, DialogClosingEventArgs e)
        {
            try
            {
                LoadExternalExecutables();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Filled from the load reply as text. Like the other slider values, it is sent by
        /// OnSliderValueChanged under FACE_LIVENESS_THRESHOLD, not by this setter.
        /// </summary>
        public string LivenessTreshold
        {
            get
            {
                return _livenessTreshold;
            }
            set
            {
                SetProperty<string>(ref _livenessTreshold, value);
            }
        }

        /// <summary>
        /// Sent by OnSliderValueChanged under MASK_DETECTION_THRESHOLD. The setter only stores the
        /// value.
        /// </summary>
        public string MaskDetectionThreshold
        {
            get
            {
                return _maskDetectionThreshold;
            }
            set
            {
                SetProperty<string>(ref _maskDetectionThreshold, value);
            }
        }

        /// <summary>
        /// Sent by OnSliderValueChanged under MAX_FACE_YAW. The setter only stores the value.
        /// </summary>
        public string MaximumFaceYaw
        {
            get
            {
                return _maximumFaceYaw;
            }
            set
            {
                SetProperty<string>(ref _maximumFaceYaw, value);
            }
        }
        /// <summary>
        /// Guarded setter: it stores the value and, once Loaded has run, publishes the enum name.
        /// SetProperty's result is not checked, so the update is sent even when the value has not
        /// changed.
        /// </summary>
        public FaceTemplateSize FaceTemplateSize
        {
            get
            {
                return _faceTemplateSize;
            }
            set
            {
                SetProperty<FaceTemplateSize>(ref _faceTemplateSize, value);
                if (!_isInitializing) UpdateServiceSetting(new ServiceSetting()
                {
                    Key = ServiceSettingKey.FACE_TEMPLATE_SIZE.ToString(),
                    Value = value.ToString()
                });
            }
        }
        /// <summary>
        /// Guarded in the same way, and published as the enum name under MASK_DETECTION_MODE.
        /// </summary>
        public FacePropertyDetectionModes MaskDetectionMode
        {
            get
            {
                return _maskDetectionMode;
            }
            set
            {
                SetProperty<FacePropertyDetectionModes>(ref _maskDetectionMode, value);
                if (!_isInitializing) UpdateServiceSetting(new ServiceSetting()
                {
                    Key = ServiceSettingKey.MASK_DETECTION_MODE.ToString(),
                    Value = value.ToString()
                });
            }
        }
        /// <summary>
        /// Guarded in the same way, and published under EVENTLOG_IMAGE_SIZE.
        /// </summary>
        public EventlogThumbnailSize EventlogThumbnailSize
        {
            get
            {
                return _eventlogThumbnailSize;
            }
            set
            {
                SetProperty<EventlogThumbnailSize>(ref _eventlogThumbnailSize, value);
                if (!_isInitializing) UpdateServiceSetting(new ServiceSetting()
                {
                    Key = ServiceSettingKey.EVENTLOG_IMAGE_SIZE.ToString(),
                    Value = value.ToString()
                });
            }
        }

        private string _livenessTreshold;
        private string _maskDetectionThreshold;
        private string _maximumFaceYaw;
        private FaceTemplateSize _faceTemplateSize;
        private FacePropertyDetectionModes _maskDetectionMode;
        private EventlogThumbnailSize _eventlogThumbnailSize;
        private string _recognitionAccuracy;
        /// <summary>
        /// Sent by OnSliderValueChanged under RECOGNITION_ACCURACY. Its setter only stores the
        /// text.
        /// </summary>
        public string RecognitionAccuracy
        {
            get
            {
                return _recognitionAccuracy;
            }
            set
            {
                SetProperty<string>(ref _recognitionAccuracy, value);
            }
        }

        private string _verificationAccuracy;
        /// <summary>
        /// Sent by OnSliderValueChanged under VERIFICATION_ACCURACY.
        /// </summary>
        public string VerificationAccuracy
        {
            get
            {
                return _verificationAccuracy;
            }
            set
            {
                SetProperty<string>(ref _verificationAccuracy, value);
            }
        }

        private string _enrollmentAccuracy;
        /// <summary>
        /// Sent by OnSliderValueChanged under ENROLLMENT_ACCURACY.
        /// </summary>
        public string EnrollmentAccuracy
        {
            get
            {
                return _enrollmentAccuracy;
            }
            set
            {
                SetProperty<string>(ref _enrollmentAccuracy, value);
            }
        }

        private string _faceConfidenceThreshold;
        /// <summary>
        /// Sent by OnSliderValueChanged under FACE_CONFIDENCE.
        /// </summary>
        public string FaceConfidenceThreshold
        {
            get
            {
                return _faceConfidenceThreshold;
            }
            set
            {
                SetProperty<string>(ref _faceConfidenceThreshold, value);
            }
        }

        private int _faceQualityThreshold;
        /// <summary>
        /// Not guarded by _isInitializing, so every assignment publishes FACE_QUALITY first,
        /// including the assignment from the load reply. A threshold of 0 means detecting with a
        /// mask, so _detectWithMask is set directly. If the threshold changed,
        /// OnFaceQualityThresholdChanged raises DetectWithMask. Example: going from 40 to 0 turns
        /// DetectWithMask on, and going from 0 to 55 turns it off.
        /// </summary>
        public int FaceQualityThreshold
        {
            get
            {
                return _faceQualityThreshold;
            }
            set
            {
                UpdateServiceSetting(new ServiceSetting()
                {
                    Key = ServiceSettingKey.FACE_QUALITY.ToString(),
                    Value = value.ToString()
                });
                _detectWithMask = value == 0;
                SetProperty<int>(ref _faceQualityThreshold, value, OnFaceQualityThresholdChanged);
            }
        }

        private bool _detectWithMask;
        /// <summary>
        /// Works in the other direction. True forces the threshold to 0, and false restores the
        /// parsed FACE_QUALITY default, or 0 if that text is not a whole number. Writing
        /// _faceQualityThreshold directly bypasses its setter, so no second request is made and the
        /// two setters never call each other. Example: with a default of "40", setting false gives
        /// 40.
        /// </summary>
        public bool DetectWithMask
        {
            get
            {
                return _detectWithMask;
            }
            set
            {
                int defaultFaceQuality;
                int.TryParse(DeviceSettingsUtils.GetDefaultValueFor(ServiceSettingKey.FACE_QUALITY), out defaultFaceQuality);
                _faceQualityThreshold = value ? 0 : defaultFaceQuality;
                UpdateServiceSetting(new ServiceSetting()
                {
                    Key = ServiceSettingKey.FACE_QUALITY.ToString(),
                    Value = _faceQualityThreshold.ToString()
                });
                // When the flag changed, OnDetectWithMaskChanged raises FaceQualityThreshold so
                // the slider picks up the value written directly to the field above.
                SetProperty<bool>(ref _detectWithMask, value, OnDetectWithMaskChanged);
            }
        }
        private bool _enableHatDetection;
        /// <summary>
        /// Guarded setter, published as "True" or "False" under ENABLE_HAT_DETECTION.
        /// </summary>
        public bool EnableHatDetection
        {
            get
            {
                return _enableHatDetection;
            }
            set
            {
                SetProperty<bool>(ref _enableHatDetection, value);
                if (!_isInitializing) UpdateServiceSetting(new ServiceSetting()
                {
                    Key = ServiceSettingKey.ENABLE_HAT_DETECTION.ToString(),
                    Value = value.ToString()
                });
            }
        }

        private bool _hideRecentEventList;
        /// <summary>
        /// Guarded setter that maps to the HIDE_USERLIST key.
        /// </summary>
        public bool HideRecentEventList
        {
            get
            {
                return _hideRecentEventList;
            }
            set
            {
                SetProperty<bool>(ref _hideRecentEventList, value);
                if (!_isInitializing) UpdateServiceSetting(new ServiceSetting()
                {
                    Key = ServiceSettingKey.HIDE_USERLIST.ToString(),
                    Value = value.ToString()
                });
            }
        }

        private bool _manualCaptureStart;
        /// <summary>
        /// Guarded setter, published under MANUAL_CAPTURE_START.
        /// </summary>
        public bool ManualCaptureStart
        {
            get
            {
                return _manualCaptureStart;
            }
            set
            {
                SetProperty<bool>(ref _manualCaptureStart, value);
                if (!_isInitializing) UpdateServiceSetting(new ServiceSetting()
                {
                    Key = ServiceSettingKey.MANUAL_CAPTURE_START.ToString(),
                    Value = value.ToString()
                });
            }
        }
        private ManualCaptureStartTypes _manualCaptureStartOption;
        /// <summary>
        /// Guarded setter, published as the enum name under MANUAL_CAPTURE_START_TYPE.
        /// </summary>
        public ManualCaptureStartTypes ManalCaptureStartOption
        {
            get
            {
                return _manualCaptureStartOption;
            }
            set
            {
                SetProperty<ManualCaptureStartTypes>(ref _manualCaptureStartOption, value);
                if (!_isInitializing) UpdateServiceSetting(new ServiceSetting()
                {
                    Key = ServiceSettingKey.MANUAL_CAPTURE_START_TYPE.ToString(),
                    Value = value.ToString()
                });
            }
        }

        private string _hatDetectionThreshold;
        /// <summary>
        /// Sent by OnSliderValueChanged under HAT_DETECTION_THRESHOLD. The setter only stores the
        /// text.
        /// </summary>
        public string HatDetectionThreshold
        {
            get
            {
                return _hatDetectionThreshold;
            }
            set
            {
                SetProperty<string>(ref _hatDetectionThreshold, value);
            }
        }

        private string _fingerQualityThreshold;
        /// <summary>
        /// Sent by OnSliderValueChanged under FINGER_QUALITY.
        /// </summary>
        public string FingerQualityThreshold
        {
            get
            {
                return _fingerQualityThreshold;
            }
            set
            {
                SetProperty<string>(ref _fingerQualityThreshold, value);
            }
        }

        private string _irisQualityThreshold;
        /// <summary>
        /// Sent by OnSliderValueChanged under IRIS_QUALITY.
        /// </summary>
        public string IrisQualityThreshold
        {
            get
            {
                return _irisQualityThreshold;
            }
            set
            {
                SetProperty<string>(ref _irisQualityThreshold, value);
            }
        }
        private bool _isLicenseEnabled;
        /// <summary>
        /// Guarded setter, published under LICENSE_ENABLED.
        /// </summary>
        public bool IsLicenseEnabled
        {
            get
            {
                return _isLicenseEnabled;
            }
            set
            {
                SetProperty<bool>(ref _isLicenseEnabled, value);
                if (!_isInitializing) UpdateServiceSetting(new ServiceSetting()
                {
                    Key = ServiceSettingKey.LICENSE_ENABLED.ToString(),
                    Value = value.ToString()
                });
            }
        }

        private bool _isHighSpeedFaceDetectionEnabled;
        /// <summary>
        /// Guarded setter, published under HIGH_SPEED_FACE_DETECTION.
        /// </summary>
        public bool IsHighSpeedFaceDetectionEnabled
        {
            get
            {
                return _isHighSpeedFaceDetectionEnabled;
            }
            set
            {
                SetProperty<bool>(ref _isHighSpeedFaceDetectionEnabled, value);
                if (!_isInitializing) UpdateServiceSetting(new ServiceSetting()
                {
                    Key = ServiceSettingKey.HIGH_SPEED_FACE_DETECTION.ToString(),
                    Value = value.ToString()
                });
            }
        }

        private bool _isKioskModeEnabled;
        /// <summary>
        /// Guarded setter, published under KIOSK_MODE_ENABLED. The reply to this update is the one
        /// mirrored into local settings for the STANDARD client.
        /// </summary>
        public bool IsKioskModeEnabled
        {
            get
            {
                return _isKioskModeEnabled;
            }
            set
            {
                SetProperty<bool>(ref _isKioskModeEnabled, value);
                if (!_isInitializing)
                {
                    UpdateServiceSetting(new ServiceSetting()
                    {
                        Key = ServiceSettingKey.KIOSK_MODE_ENABLED.ToString(),
                        Value = value.ToString()
                    });
                }
            }
        }
        /// <summary>
        /// Publishes ServiceSettingsChangedEvent only when the setting is KIOSK_MODE_ENABLED, its
        /// value parses as a bool, and that bool differs from IsKioskModeEnabled. Example: with
        /// IsKioskModeEnabled false, "True" is published, "false" is not, and "yes" is not because
        /// it does not parse.
        /// </summary>
        private void PublishKioskModeChange(ServiceSetting setting)
        {
            if (setting.Key == ServiceSettingKey.KIOSK_MODE_ENABLED.ToString())
            {
                bool kioskModeEnabled;
                if (bool.TryParse(setting.Value, out kioskModeEnabled))
                {
                    if (IsKioskModeEnabled != kioskModeEnabled)
                    {
                        _eventAggregator.GetEvent<ServiceSettingsChangedEvent>().Publish(setting);
                    }
                }
            }
        }

        private string _resultDialogTimeout;
        /// <summary>
        /// Guarded setter, published under RESULT_DIALOG_TIMEOUT as the text it holds.
        /// </summary>
        public string ResultDialogTimeout
        {
            get
            {
                return _resultDialogTimeout;
            }
            set
            {
                SetProperty<string>(ref _resultDialogTimeout, value);
                if (!_isInitializing) UpdateServiceSetting(new ServiceSetting()
                {
                    Key = ServiceSettingKey.RESULT_DIALOG_TIMEOUT.ToString(),
                    Value = value.ToString()
                });
            }
        }

        private string _kioskModeExitCode;
        /// <summary>
        /// Guarded setter, published under KIOSK_MODE_EXIT_CODE as the text it holds.
        /// </summary>
        public string KioskModeExitCode
        {
            get
            {
                return _kioskModeExitCode;
            }
            set
            {
                SetProperty<string>(ref _kioskModeExitCode, value);
                if (!_isInitializing) UpdateServiceSetting(new ServiceSetting()
                {
                    Key = ServiceSettingKey.KIOSK_MODE_EXIT_CODE.ToString(),
                    Value = value.ToString()
                });
            }
        }
        private bool _manualFaceSelection;
        /// <summary>
        /// Purely a local flag. Its setter sends no request, and the load reply does not set it.
        /// </summary>
        public bool ManualFaceSelection
        {
            get
            {
                return _manualFaceSelection;
            }
            set
            {
                SetProperty<bool>(ref _manualFaceSelection, value);
            }
        }
        private bool _allowWithoutBiometrics;
        /// <summary>
        /// Guarded setter, published under ALLOW_WITHOUT_BIOMETRIC.
        /// </summary>
        public bool AllowWithoutBiometrics
        {
            get
            {
                return _allowWithoutBiometrics;
            }
            set
            {
                SetProperty<bool>(ref _allowWithoutBiometrics, value);
                if (!_isInitializing) UpdateServiceSetting(new ServiceSetting()
                {
                    Key = ServiceSettingKey.ALLOW_WITHOUT_BIOMETRIC.ToString(),
                    Value = value.ToString()
                });
            }
        }

        private LivenessMode _livenessMode;
        /// <summary>
        /// Guarded setter, published as the enum name under FACE_LIVENESS_MODE.
        /// </summary>
        public LivenessMode LivenessMode
        {
            get
            {
                return _livenessMode;
            }
            set
            {
                SetProperty<LivenessMode>(ref _livenessMode, value);
                if (!_isInitializing) UpdateServiceSetting(new ServiceSetting()
                {
                    Key = ServiceSettingKey.FACE_LIVENESS_MODE.ToString(),
                    Value = value.ToString()
                });
            }
        }
        private TimeSpan _defaultShiftStartTime;
        /// <summary>
        /// Writes straight into Settings.DefaultShift without checking _isInitializing, so it needs
        /// a non-null DefaultShift. The cast to long drops fractions. Example: 08:30:00.900 is
        /// stored as 30600 seconds.
        /// </summary>
        public TimeSpan DefaultShiftStartTime
        {
            get
            {
                return _defaultShiftStartTime;
            }
            set
            {
                SetProperty<TimeSpan>(ref _defaultShiftStartTime, value);
                Settings.DefaultShift.StartTimeSeconds = (long)value.TotalSeconds;
                ContainerLocator.Container.Resolve<INCheckSettings>().Settings = Settings;
            }
        }

        private int _inOutTimeInterval;
        /// <summary>
        /// Only stores the value. It reaches the service through OnSliderValueChanged under
        /// DUPLICATE_EVENT_TIMEOUT, which also copies it into RegistrationInfo.
        /// </summary>
        public int InOutTimeInterval
        {
            get
            {
                return _inOutTimeInterval;
            }
            set
            {
                SetProperty<int>(ref _inOutTimeInterval, value);
            }
        }
        private TimeSpan _defaultShiftEndTime;
        /// <summary>
        /// Same write-through as the start time, with a fractional second truncated to a whole
        /// number of seconds.
        /// </summary>
        public TimeSpan DefaultShiftEndTime
        {
            get
            {
                return _defaultShiftEndTime;
            }
            set
            {
                SetProperty<TimeSpan>(ref _defaultShiftEndTime, value);
                Settings.DefaultShift.EndTimeSeconds = (long)value.TotalSeconds;
                ContainerLocator.Container.Resolve<INCheckSettings>().Settings = Settings;
            }
        }
        private PeripheralConfigMode _authenticationMode;
        /// <summary>
        /// Writes the mode into DefaultConfiguration and reassigns the shared settings. It then
        /// raises the two derived flags, which are read-only properties and do not notify on their
        /// own.
        /// </summary>
        public PeripheralConfigMode AuthenticationMode
        {
            get
            {
                return _authenticationMode;
            }
            set
            {
                SetProperty<PeripheralConfigMode>(ref _authenticationMode, value);
                Settings.RegistrationInfo.DeviceInfo.DefaultConfiguration.Mode = value;
                ContainerLocator.Container.Resolve<INCheckSettings>().Settings = Settings;
                RaisePropertyChanged(nameof(CaptureIdFirstEnabled));
                RaisePropertyChanged(nameof(IdentificationOptionsEnabled));
            }
        }
        private bool _captureIdFirst;
        /// <summary>
        /// Stores a plain bool in a nullable property, so after any assignment the stored value is
        /// no longer null.
        /// </summary>
        public bool CaptureIdFirst
        {
            get
            {
                return _captureIdFirst;
            }
            set
            {
                SetProperty<bool>(ref _captureIdFirst, value);
                Settings.RegistrationInfo.DeviceInfo.DefaultConfiguration.CaptureIdFirst = value;
                ContainerLocator.Container.Resolve<INCheckSettings>().Settings = Settings;
            }
        }

        private bool _verifyOnDuplicate;
        /// <summary>
        /// Written through to DefaultConfiguration and the shared settings, and not sent to the
        /// data service.
        /// </summary>
        public bool VerifyOnDuplicate
        {
            get
            {
                return _verifyOnDuplicate;
            }
            set
            {
                SetProperty<bool>(ref _verifyOnDuplicate, value);
                Settings.RegistrationInfo.DeviceInfo.DefaultConfiguration.VerifyOnDuplicate = value;
                ContainerLocator.Container.Resolve<INCheckSettings>().Settings = Settings;
            }
        }

        /// <summary>
        /// Derived from AuthenticationMode on each read. Its change notification comes from the
        /// AuthenticationMode setter.
        /// </summary>
        public bool CaptureIdFirstEnabled
        {
            get
            {
                return AuthenticationMode == PeripheralConfigMode.VERIFICATION;
            }
        }
        /// <summary>
        /// True only for IDENTIFICATION. It is refreshed by the AuthenticationMode setter.
        /// </summary>
        public bool IdentificationOptionsEnabled
        {
            get
            {
                return AuthenticationMode == PeripheralConfigMode.IDENTIFICATION;
            }
        }
        private PeripheralConfigEvent _eventMode;
        /// <summary>
        /// Written through to DefaultConfiguration.Events and the shared settings.
        /// </summary>
        public PeripheralConfigEvent EventMode
        {
            get
            {
                return _eventMode;
            }
            set
            {
                SetProperty<PeripheralConfigEvent>(ref _eventMode, value);
                Settings.RegistrationInfo.DeviceInfo.DefaultConfiguration.Events = value;
                ContainerLocator.Container.Resolve<INCheckSettings>().Settings = Settings;
            }
        }

        private ExternalExecutableParameter _paramterMode;
        public ExternalExecutableParameter ParamterMode
        {
            get
            {
                return _paramterMode;
            }
            set
            {
                SetProperty<ExternalExecutableParameter>(ref _paramterMode, value);
                ContainerLocator.Container.Resolve<INCheckSettings>().Settings = Settings;
            }
        }
        private TriggerOnEvent _triggerOnMode;
        /// <summary>
        /// Applies to the first external executable only, so the list must contain at least one
        /// entry. An empty list gives null from FirstOrDefault, and the assignment throws.
        /// </summary>
        public TriggerOnEvent TriggerOnMode
        {
            get
            {
                return _triggerOnMode;
            }
            set
            {
                SetProperty<TriggerOnEvent>(ref _triggerOnMode, value);
                Settings.RegistrationInfo.DeviceInfo.DefaultConfiguration.ExternalExecutableList.FirstOrDefault().TriggerOn = value;
                ContainerLocator.Container.Resolve<INCheckSettings>().Settings = Settings;
            }
        }

        private string _executablePath;
        /// <summary>
        /// Also targets the first external executable only, with the same requirement that the list
        /// is not empty.
        /// </summary>
        public string ExecutablePath
        {
            get
            {
                return _executablePath;
            }
            set
            {
                SetProperty<string>(ref _executablePath, value);
                Settings.RegistrationInfo.DeviceInfo.DefaultConfiguration.ExternalExecutableList.FirstOrDefault().ExecutablePath = value;
                ContainerLocator.Container.Resolve<INCheckSettings>().Settings = Settings;
            }
        }

        /// <summary>
        /// Runs once before first use of the class. The logger is named from the declaring type
        /// found through reflection.
        /// </summary>
        static SettingControlViewModel()
        {
            Logger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }

        /// <summary>
        /// Callback that SetProperty runs after FaceQualityThreshold actually changes. It tells the
        /// view that DetectWithMask was recomputed.
        /// </summary>
        private void OnFaceQualityThresholdChanged()
        {
            RaisePropertyChanged(nameof(DetectWithMask));
        }

        /// <summary>
        /// Callback that SetProperty runs after DetectWithMask actually changes. It tells the view
        /// that the threshold field was rewritten directly.
        /// </summary>
        private void OnDetectWithMaskChanged()
        {
            RaisePropertyChanged(nameof(FaceQualityThreshold));
        }
    }
}

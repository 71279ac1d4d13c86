/*
 * Holds one workstation's configuration as a single bindable, serializable object. The constructor
 * seeds defaults, including capture dimensions read from the application's Properties.Settings
 * defaults and a default identification peripheral configuration, and starts every collection
 * empty rather than null. Properties up to Oauth2Token, plus CaptureSettings, go through Prism's
 * SetProperty, so bound views get PropertyChanged only when a value actually changes. The rest,
 * from PasswordScannerUID on, assign the field directly and notify nothing. Two getters substitute
 * values: DefaultShift creates a Shift on first read, and InOutTimeInterval reports 3 whenever its
 * field is zero.
 */
using System.Collections.Generic;
using NCheck.Core.Properties;
using Prism.Mvvm;

namespace NCheck.Core.Model
{
    [System.Serializable]
    public class Settings : BindableBase
    {
        private RegistrationInfo _registrationInfo;
        private Shift _defaultShift;
        private PeripheralConfiguration _peripheralConfiguration;
        /// <summary>
        /// Zero is treated as unset; the public getter never exposes a zero here.
        /// </summary>
        private long _inOutTimeInterval;
        private string _certHashString;
        private bool _expiredCertificateAccepted;
        private bool _isEmptyPasswordAllow;

        private bool _useLocalCameras;

        private bool _showCameraGuidanceMessage;
        private string _cameraGuidanceMessage;

        private bool _useNvidiaGpu;
        private bool _determineGender;
        private bool _determineAge;
        private bool _detectGlasses;

        private bool _showFaceAttributes;

        private int _gpuIndex;

        private bool _isMultifaceEnabled;

        private string _oauth2Token;

        private string _passwordScannerUid;
        private string _userIdScannerUid;

        private bool _isRegisteredStandaloneBefore;

        private CaptureSettings _captureSettings;

        private List<CameraSettingsKeyValuePair> _cameraCaptureSettings;

        private List<Peripheral> _attachedPeripherals;

        private List<SurveillanceCamera> _surveillanceCameraList;
        
        private List<SerialScanner> _serialScannerList;

        private List<IrisSettingsKeyValuePair> _irisScannerSettings;
        private int _currentCameraIndex;

        private int _currentIrisIndex;

        private string _externalScanner;

        private OfflineSyncStatus _offlineSyncStatus;

        private string _discoveryAddress;

        /// <summary>
        /// Every property not set here starts at its type default: false, 0 or null.
        /// </summary>
        public Settings()
        {
            UseLocalCameras = true; //make camera on by default.
            ShowCameraGuidanceMessage = true;
            // New installations accept empty passwords until this is switched off.
            IsEmptyPasswordAllow = true;
            // The capture values are copied once from the application defaults at construction.
            // Later edits to those defaults do not reach an existing instance. Assigning the field
            // directly raises no event, and none is needed because nothing can be subscribed yet.
            _captureSettings = new CaptureSettings()
            {
                CaptureHeight = Properties.Settings.Default.CaptureHeight,
                CaptureWidth = Properties.Settings.Default.CaptureWidth,
                CaptureMirrored = Properties.Settings.Default.CaptureMirror,
                ColorDepth = Properties.Settings.Default.CaptureColorDepth,
                Fps = Properties.Settings.Default.CaptureFps
            };
            // These lists are non-null on a fresh object, but their setters accept any reference,
            // including null, so readers cannot rely on that after assignment.
            _cameraCaptureSettings = new List<CameraSettingsKeyValuePair>();
            _attachedPeripherals = new List<Peripheral>();
            _surveillanceCameraList = new List<SurveillanceCamera>();
            _serialScannerList = new List<SerialScanner>();
            _irisScannerSettings = new List<IrisSettingsKeyValuePair>();
            _offlineSyncStatus = new OfflineSyncStatus();

            // The default configuration reacts to any event in identification mode and starts with
            // no external executables.
            PeripheralConfiguration = new PeripheralConfiguration()
            {
                ConfigurationName = "Default",
                Events = PeripheralConfigEvent.ANY,
                Description = "Default Configuration",
                Mode = PeripheralConfigMode.IDENTIFICATION,

                ExternalExecutableList = new List<ExternalExecutable>()
            };
        }

        public RegistrationInfo RegistrationInfo
        {
            get => _registrationInfo;
            set => SetProperty(ref _registrationInfo, value);
        }

        public Shift DefaultShift
        {
            get
            {
                // The first read builds an empty Shift and stores it without SetProperty, so the
                // creation raises no PropertyChanged. Callers always get a non-null Shift, and the
                // same instance on later reads.
                if (_defaultShift == null)
                {
                    return _defaultShift = new Shift();
                }
                else
                {
                    return _defaultShift;
                }
            }
            set => SetProperty(ref _defaultShift, value);
        }

        public PeripheralConfiguration PeripheralConfiguration
        {
            get => _peripheralConfiguration;
            set => SetProperty(ref _peripheralConfiguration, value);
        }

        public long InOutTimeInterval
        {
            get
            {
                // Only zero is replaced: a stored 5 returns 5, and a stored 0 returns 3. A
                // negative value is returned unchanged.
                if (_inOutTimeInterval != 0)
                    return _inOutTimeInterval;

                return 3; //Somehow corrupted, default 3 minutes.
            }
            // Setting 0 stores 0 and notifies if the old value differed, yet the getter then
            // reports 3.
            set => SetProperty(ref _inOutTimeInterval, value);
        }

        public string CertHashString
        {
            get => _certHashString;
            set => SetProperty(ref _certHashString, value);
        }

        public bool ExpiredCertificateAccepted
        {
            get => _expiredCertificateAccepted;
            set => SetProperty(ref _expiredCertificateAccepted, value);
        }

        public bool IsEmptyPasswordAllow
        {
            get => _isEmptyPasswordAllow;
            set => SetProperty(ref _isEmptyPasswordAllow, value);
        }

        public bool UseLocalCameras
        {
            get => _useLocalCameras;
            set => SetProperty(ref _useLocalCameras, value);
        }

        public bool ShowCameraGuidanceMessage
        {
            get => _showCameraGuidanceMessage;
            set => SetProperty(ref _showCameraGuidanceMessage, value);
        }

        public string CameraGuidanceMessage
        {
            get => _cameraGuidanceMessage;
            set => SetProperty(ref _cameraGuidanceMessage, value);
        }

        public bool UseNVIDIAGPU
        {
            get => _useNvidiaGpu;
            set => SetProperty(ref _useNvidiaGpu, value);
        }
        public bool DetermineGender
        {
            get => _determineGender;
            set => SetProperty(ref _determineGender, value);
        }
        public bool DetermineAge
        {
            get => _determineAge;
            set => SetProperty(ref _determineAge, value);
        }
        public bool DetectGlasses
        {
            get => _detectGlasses;
            set => SetProperty(ref _detectGlasses, value);
        }
        public bool ShowFaceAttributes
        {
            get => _showFaceAttributes;
            set => SetProperty(ref _showFaceAttributes, value);
        }

        public int GPUIndex
        {
            get => _gpuIndex;
            set => SetProperty(ref _gpuIndex, value);
        }
        public bool IsMultifaceEnabled
        {
            get => _isMultifaceEnabled;
            set => SetProperty(ref _isMultifaceEnabled, value);
        }

        public string Oauth2Token
        {
            get => _oauth2Token;
            set => SetProperty(ref _oauth2Token, value);
        }

        /// <summary>
        /// The value is assigned straight to the field, so bound views are not told of changes.
        /// </summary>
        public string PasswordScannerUID
        {
            get => _passwordScannerUid;
            set => _passwordScannerUid = value;
        }

        public string UserIdScannerUID
        {
            get => _userIdScannerUid;
            set => _userIdScannerUid = value;
        }

        public bool IsRegisteredStandaloneBefore
        {
            get => _isRegisteredStandaloneBefore;
            set => _isRegisteredStandaloneBefore = value;
        }

        public CaptureSettings CaptureSettings
        {
            get => _captureSettings;
            // A new CaptureSettings instance notifies, but edits to the members of the current
            // instance do not pass through this property.
            set => SetProperty(ref _captureSettings, value);
        }

        public List<CameraSettingsKeyValuePair> CameraCaptureSettings
        {
            get => _cameraCaptureSettings;
            // The setter swaps the whole list reference without notification. Adding to or
            // removing from the returned list changes the stored settings in place.
            set => _cameraCaptureSettings = value;
        }

        public List<Peripheral> AttachedPeripherals
        {
            get => _attachedPeripherals;
            set => _attachedPeripherals = value;
        }

        public List<SurveillanceCamera> SurveillanceCameraList
        {
            get => _surveillanceCameraList;
            set => _surveillanceCameraList = value;
        }

        public List<SerialScanner> SerialScannerList
        {
            get => _serialScannerList;
            set => _serialScannerList = value;
        }

        public List<IrisSettingsKeyValuePair> IrisScannerSettings
        {
            get => _irisScannerSettings;
            set => _irisScannerSettings = value;
        }
        /// <summary>
        /// No range check is made here; any int, including negative, is stored as given.
        /// </summary>
        public int CurrentCameraIndex
        {
            get => _currentCameraIndex;
            set => _currentCameraIndex = value;
        }

        public int CurrentIrisIndex
        {
            get => _currentIrisIndex;
            set => _currentIrisIndex = value;
        }

        public string ExternalScanner
        {
            get => _externalScanner;
            set => _externalScanner = value;
        }

        /// <summary>
        /// ofline sync status
        /// </summary>
        public OfflineSyncStatus OfflineSyncStatus
        {
            get => _offlineSyncStatus;
            set => _offlineSyncStatus = value;
        }

        /// <summary>Where the server search sends its probe ("address:port"); unset, it is broadcast on the network.</summary>
        public string DiscoveryAddress
        {
            // The string is stored as given, with no format check.
            get => _discoveryAddress;
            set => _discoveryAddress = value;
        }
    }
}

/*
 * Backs a preferences panel for surveillance cameras, serial scanners, an external scanner
 * library, GPU and face-attribute options and the database password. All of these options live in
 * one Settings object resolved from the container. The constructor copies stored settings into
 * bindable properties and working lists while _isLoading is true, so those assignments do not
 * write back. Once LoadedCommand has run, each persisted option's setter copies its value into
 * _settingsValue and reassigns that object to INCheckSettings.Settings. Cameras and scanners are
 * edited through child add/edit view models that receive this instance, and the edited item is
 * merged back by HardwareId through UpdateSurveillanceCameras or UpdateSerialScanners. SaveCommand
 * validates, writes every value at once and closes the dialog host.
 */
using Common.UI;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Util;
using URLUtils = NCheck.Core.Util.URLUtils;
using NCheckDatabase.Utils;
using NCheckStandalone.ViewModels;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Application = System.Windows.Application;

namespace CyviLin.ViewModels
{
    public class PreferencesUserControlViewModel : BindableBase
    {
        #region Declarations
        /// <summary>
        /// One logger per declaring type, found through reflection on the running method.
        /// </summary>
        private static readonly ILogger _logger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The Settings instance read once in the constructor. Every write mutates this same object
        /// and then reassigns it to INCheckSettings.Settings, so the settings service is handed the
        /// same reference each time.
        /// </summary>
        private Settings _settingsValue;
        private ClientInfo _clientInfo;
        /// <summary>
        /// Gates write-back in the persisted setters. It is true from construction until Loaded
        /// runs, so the constructor can fill properties from the stored settings without re-saving
        /// them.
        /// </summary>
        private bool _isLoading = true;
        public ICommand SaveCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand AddCameraCommand { get; set; }
        public ICommand AddSerialScannerCommand { get; set; }
        public ICommand BrowseExternalScannerCommand { get; set; }
        public ICommand ConfigureExternalScannerCommand { get; set; }
        public ICommand DeleteCameraCommand { get; set; }
        public ICommand DeleteSerialScannerCommand { get; set; }
        public ICommand EditCameraCommand { get; set; }
        public ICommand EditSerialScannerCommand { get; set; }
        public ICommand LoadedCommand { get; set; }
        public ICommand SavePasswordDbCommand { get; set; }
        /// <summary>
        /// Set by IsDataValid to the first rule that failed; SaveCommandExecute then returns
        /// without saving.
        /// </summary>
        private string _errorMessage;
        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                SetProperty(ref _errorMessage, value);
            }
        }

        /// <summary>
        /// Working lists shown in the view. They hold new objects copied from the stored settings
        /// by LoadSurveillanceCameraList and LoadSerialScanners, and are copied back into
        /// _settingsValue with ToList after each add, edit, delete or save.
        /// </summary>
        private ObservableCollection<SurveillanceCamera> _surveillanceCameraList;
        private ObservableCollection<SerialScanner> _serialScannerList;
        private SurveillanceCamera _selectedSurveillanceCamera;
        private SerialScanner _selectedSerialScanner;
        /// <summary>
        /// Holds a new instance while a camera is being added or edited. UpdateSurveillanceCameras
        /// sets it back to null in its finally block, whether or not the merge succeeded.
        /// </summary>
        private AddEditNetworkCameraUserControlViewModel _addEditNetworkCameraUserControlViewModel;
        /// <summary>
        /// Same lifecycle as the camera child view model, cleared by UpdateSerialScanners.
        /// </summary>
        private AddEditSerialScannerUserControlViewModel _addEditSerialScannerUserControlViewModel;
        private PasswordChangeUserControlViewModel _passwordChangeUserControlViewModel;
        private bool _useLocalCameras = true;
        public ObservableCollection<SurveillanceCamera> SurveillanceCameraList
        {
            get => _surveillanceCameraList;
            set
            {
                SetProperty(ref _surveillanceCameraList, value);
            }
        }
        public ObservableCollection<SerialScanner> SerialScannerList
        {
            get => _serialScannerList;
            set
            {
                SetProperty(ref _serialScannerList, value);
            }
        }
        public SurveillanceCamera SelectedSurveillanceCamera
        {
            get => _selectedSurveillanceCamera;
            set
            {
                SetProperty(ref _selectedSurveillanceCamera, value);
            }
        }
        public SerialScanner SelectedSerialScanner
        {
            get => _selectedSerialScanner;
            set
            {
                SetProperty(ref _selectedSerialScanner, value);
            }
        }
        public AddEditNetworkCameraUserControlViewModel AddEditNetworkCameraUserControlViewModel
        {
            get => _addEditNetworkCameraUserControlViewModel;
            set
            {
                SetProperty(ref _addEditNetworkCameraUserControlViewModel, value);
            }
        }
        public AddEditSerialScannerUserControlViewModel AddEditSerialScannerUserControlViewModel
        {
            get => _addEditSerialScannerUserControlViewModel;
            set
            {
                SetProperty(ref _addEditSerialScannerUserControlViewModel, value);
            }
        }
        /// <summary>
        /// Backed by _passwordChangeUserControlViewModel. LoadPasswordChangeUserControlViewModel
        /// creates it on first use and resets it on later calls.
        /// </summary>
        public PasswordChangeUserControlViewModel DatabaseEncyptionPasswordViewModel
        {
            get
            {
                return _passwordChangeUserControlViewModel;
            }
            set
            {
                SetProperty(ref _passwordChangeUserControlViewModel, value);
            }
        }
        /// <summary>
        /// Computed from the current list count and has no setter, so code that changes
        /// SerialScannerList raises PropertyChanged for it by name. For example, with three
        /// scanners the resource format receives 3.
        /// </summary>
        public string SerialScannersDescription
        {
            get
            {
                return string.Format(Resource.PreferenceSerialScannerScannersAreConfigured_Str, SerialScannerList.Count);
            }
        }
        /// <summary>
        /// Computed like SerialScannersDescription and refreshed by UpdateSurveillanceCameras and
        /// DeleteCameraCommandExecute.
        /// </summary>
        public string SurveillanceCameraDescription
        {
            get
            {
                return string.Format(Resource.PreferenceNetworkCameraCamerasAreConfigured_Str, SurveillanceCameraList.Count);
            }
        }
        /// <summary>
        /// Pattern shared by the persisted options below: SetProperty updates the field and
        /// notifies the view, then the value is written through to the settings service only after
        /// loading. The write-back runs even when SetProperty found the value unchanged, because
        /// its result is not checked.
        /// </summary>
        public bool UseLocalCameras
        {
            get => _useLocalCameras;
            set
            {
                SetProperty(ref _useLocalCameras, value);
                if (!_isLoading)
                {
                    _settingsValue.UseLocalCameras = value;
                    ContainerLocator.Container.Resolve<INCheckSettings>().Settings = _settingsValue;
                }
            }
        }
        /// <summary>
        /// Defaults to true until the constructor copies the stored value.
        /// </summary>
        private bool _showCameraGuidanceMessage = true;
        public bool ShowCameraGuidanceMessage
        {
            get => _showCameraGuidanceMessage;
            set
            {
                SetProperty(ref _showCameraGuidanceMessage, value);
                if (!_isLoading)
                {
                    _settingsValue.ShowCameraGuidanceMessage = value;
                    ContainerLocator.Container.Resolve<INCheckSettings>().Settings = _settingsValue;
                }
            }
        }
        private string _cameraGuidanceMessage;
        public string CameraGuidanceMessage
        {
            get => _cameraGuidanceMessage;
            set
            {
                SetProperty(ref _cameraGuidanceMessage, value);
                if (!_isLoading)
                {
                    _settingsValue.CameraGuidanceMessage = value;
                    ContainerLocator.Container.Resolve<INCheckSettings>().Settings = _settingsValue;
                }
            }
        }
        /// <summary>
        /// Backing fields for the GPU and face-attribute options. Each is written through to
        /// Settings by its setter once loading is over.
        /// </summary>
        private bool _useNVIDIAGPU;
        private bool _determineGender;
        private bool _determineAge;
        private bool _detectGlasses;
        private bool _showFaceAttributes;
        private int _gpuIndex;
        public bool UseNVIDIAGPU
        {
            get => _useNVIDIAGPU;
            set
            {
                SetProperty(ref _useNVIDIAGPU, value);
                if (!_isLoading)
                {
                    _settingsValue.UseNVIDIAGPU = value;
                    ContainerLocator.Container.Resolve<INCheckSettings>().Settings = _settingsValue;
                }
            }
        }
        public bool DetermineGender
        {
            get => _determineGender;
            set
            {
                SetProperty(ref _determineGender, value);
                if (!_isLoading)
                {
                    _settingsValue.DetermineGender = value;
                    ContainerLocator.Container.Resolve<INCheckSettings>().Settings = _settingsValue;
                }
            }
        }
        public bool DetermineAge
        {
            get => _determineAge;
            set
            {
                SetProperty(ref _determineAge, value);
                if (!_isLoading)
                {
                    _settingsValue.DetermineAge = value;
                    ContainerLocator.Container.Resolve<INCheckSettings>().Settings = _settingsValue;
                }
            }
        }
        public bool DetectGlasses
        {
            get => _detectGlasses;
            set
            {
                SetProperty(ref _detectGlasses, value);
                if (!_isLoading)
                {
                    _settingsValue.DetectGlasses = value;
                    ContainerLocator.Container.Resolve<INCheckSettings>().Settings = _settingsValue;
                }
            }
        }
        public bool ShowFaceAttributes
        {
            get => _showFaceAttributes;
            set
            {
                SetProperty(ref _showFaceAttributes, value);
                if (!_isLoading)
                {
                    _settingsValue.ShowFaceAttributes = value;
                    ContainerLocator.Container.Resolve<INCheckSettings>().Settings = _settingsValue;
                }
            }
        }
        /// <summary>
        /// Holds a key of GPUList. The setter writes the raw value, while SaveCommandExecute stores
        /// any negative index as 0.
        /// </summary>
        public int GPUIndex
        {
            get => _gpuIndex;
            set
            {
                SetProperty(ref _gpuIndex, value);
                if (!_isLoading)
                {
                    _settingsValue.GPUIndex = value;
                    ContainerLocator.Container.Resolve<INCheckSettings>().Settings = _settingsValue;
                }
            }
        }
        /// <summary>
        /// Cleared by the constructor when GetGPUList finds no matching controller. It is set on
        /// the field directly, before the view is bound.
        /// </summary>
        private bool _isGPUListNotEmpty = true;
        public bool IsGPUListNotEmpty
        {
            get => _isGPUListNotEmpty;
            set
            {
                SetProperty(ref _isGPUListNotEmpty, value);
            }
        }
        /// <summary>
        /// Maps each matching controller's position among all WMI video controllers to its
        /// Description text. It is empty when none match or the query fails.
        /// </summary>
        private Dictionary<int, string> _gpuList;
        public Dictionary<int, string> GPUList
        {
            get => _gpuList;
            set
            {
                SetProperty(ref _gpuList, value);
            }
        }
        /// <summary>
        /// Flags derived once in the constructor from the client type, the licensing service and
        /// the settings. They are not persisted.
        /// </summary>
        private bool _isSurveillance;
        private bool _localDBRequired;
        private bool _isAdminApp;
        private bool _isFree;
        private string _backUpPath;
        private string _externalScannerPath;
        public bool IsSurveillance
        {
            get => _isSurveillance;
            set
            {
                SetProperty(ref _isSurveillance, value);
            }
        }
        public bool LocalDBRequired
        {
            get => _localDBRequired;
            set
            {
                SetProperty(ref _localDBRequired, value);
            }
        }
        public bool IsAdminApp
        {
            get => _isAdminApp;
            set
            {
                SetProperty(ref _isAdminApp, value);
            }
        }
        public bool IsFree
        {
            get => _isFree;
            set
            {
                SetProperty(ref _isFree, value);
            }
        }
        public string BackUpPath
        {
            get => _backUpPath;
            set
            {
                SetProperty(ref _backUpPath, value);
            }
        }
        /// <summary>
        /// Also set by BrowseExternalScannerCommandExecute, so a file chosen after loading is
        /// persisted immediately.
        /// </summary>
        public string ExternalScannerPath
        {
            get => _externalScannerPath;
            set
            {
                SetProperty(ref _externalScannerPath, value);
                if (!_isLoading)
                {
                    _settingsValue.ExternalScanner = value;
                    ContainerLocator.Container.Resolve<INCheckSettings>().Settings = _settingsValue;
                }
            }
        }
        #endregion
        /// <summary>
        /// Construction must finish before Loaded runs. Every property assignment here relies on
        /// _isLoading still being true, so that the values applied from settings are not echoed
        /// back to the settings service.
        /// </summary>
        public PreferencesUserControlViewModel()
        {
            _isLoading = true;
            _useLocalCameras = true;
            _showCameraGuidanceMessage = true;
            _isGPUListNotEmpty = true;

            _isLoading = true;
            IContainerProvider container = ContainerLocator.Container;
            // Reads the current Settings object, which becomes the shared instance that all later
            // writes mutate.
            this._settingsValue = container.Resolve<INCheckSettings>().Settings;
            _clientInfo = container.Resolve<ClientInfo>();

            AddCameraCommand = new DelegateCommand(AddCameraCommandExecute);
            BrowseExternalScannerCommand = new DelegateCommand<object>(BrowseExternalScannerCommandExecute);
            ConfigureExternalScannerCommand = new DelegateCommand<object>(ConfigureExternalScannerCommandExecute);
            AddSerialScannerCommand = new DelegateCommand(AddSerialScannerCommandExecute);
            DeleteCameraCommand = new DelegateCommand<SurveillanceCamera>(DeleteCameraCommandExecute);
            DeleteSerialScannerCommand = new DelegateCommand<SerialScanner>(DeleteSerialScannerCommandExecute);
            EditCameraCommand = new DelegateCommand(EditCameraCommandExecute);
            EditSerialScannerCommand = new DelegateCommand(EditSerialScannerCommandExecute);
            LoadedCommand = new DelegateCommand(Loaded);
            SaveCommand = new DelegateCommand(SaveCommandExecute);
            CancelCommand = new DelegateCommand(CancelCommandExecute);

            // The lists must exist before the load methods run, because those methods add to them
            // rather than assign them.
            SurveillanceCameraList = new ObservableCollection<SurveillanceCamera>();
            SerialScannerList = new ObservableCollection<SerialScanner>();

            LoadSurveillanceCameraList();
            LoadSerialScanners();

            // The GPU list is built before the option is applied, so that the count check below
            // can override the stored UseNVIDIAGPU value.
            GPUList = GetGPUList();
            UseNVIDIAGPU = _settingsValue.UseNVIDIAGPU;
            GPUIndex = _settingsValue.GPUIndex;

            // With no matching GPU, the option is forced to false and the list is flagged empty.
            // Because loading is still in progress, the stored setting changes only if the user
            // later saves.
            if (GPUList.Count() == 0)
            {
                _isGPUListNotEmpty = false;
                UseNVIDIAGPU = false;
            }

            UseLocalCameras = _settingsValue.UseLocalCameras;
            DetermineGender = _settingsValue.DetermineGender;
            DetermineAge = _settingsValue.DetermineAge;
            DetectGlasses = _settingsValue.DetectGlasses;
            ShowFaceAttributes = _settingsValue.ShowFaceAttributes;
            ShowCameraGuidanceMessage = _settingsValue.ShowCameraGuidanceMessage;
            CameraGuidanceMessage = _settingsValue.CameraGuidanceMessage;
            // IsFree must be known before IsAdminApp, which requires a non-free license.
            IsFree = container.Resolve<ILicensingService>().IsFree();

            IsSurveillance = URLUtils.ApplicationConfig.CLIENT_TYPE == URLUtils.ClientType.SURVEILLANCE;
            IsAdminApp = URLUtils.ApplicationConfig.CLIENT_TYPE == URLUtils.ClientType.Employee && !IsFree;

            // Surveillance clients always need the local database. An Employee client on a paid
            // license needs it when the service type is Cloud or when the GenerateAuditTrail
            // device setting reads true. Every other client gets false. For example, a paid
            // Employee client on a non-cloud service with audit trail on yields true.
            LocalDBRequired = IsSurveillance ? true : (IsAdminApp ? ((_settingsValue == null ? false :
                _settingsValue.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.Cloud) ||
                (DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.GenerateAuditTrail))) : false);


            ExternalScannerPath = _settingsValue.ExternalScanner;
            // Wired after the other commands, just before the password child view model is
            // prepared.
            SavePasswordDbCommand = new DelegateCommand(SavePasswordDbCommandExecute);
            LoadPasswordChangeUserControlViewModel();
        }

        /// <summary>
        /// Ends the loading phase; from here on, the persisted setters write through to the
        /// settings service.
        /// </summary>
        private void Loaded()
        {
            _isLoading = false;
        }

        /// <summary>
        /// Merges a camera returned by the add/edit child view model. An existing entry with the
        /// same HardwareId is updated in place, which keeps its list position and selection.
        /// Otherwise a new copy is appended and selected. The whole list is then persisted, and the
        /// finally block refreshes the count text and closes the child view model even if an
        /// exception was logged.
        /// </summary>
        public void UpdateSurveillanceCameras(SurveillanceCamera sCamera)
        {
            try
            {
                // HardwareId is the identity key; if several entries share it, only the first is
                // updated.
                var camObj = SurveillanceCameraList.Where(x => x.HardwareId == sCamera.HardwareId)
                    .FirstOrDefault();

                if (camObj != null)
                {
                    camObj.Name = sCamera.Name;
                    camObj.UpdatedAt = sCamera.UpdatedAt;
                    camObj.Url = sCamera.Url;
                }
                else
                {
                    camObj = new SurveillanceCamera
                    {
                        Name = sCamera.Name,
                        UpdatedAt = sCamera.UpdatedAt,
                        Url = sCamera.Url,
                        HardwareId = sCamera.HardwareId
                    };

                    SurveillanceCameraList.Add(camObj);
                    SelectedSurveillanceCamera = camObj;
                }

                // ToList builds a new List holding the same camera objects, replacing the stored
                // list with the current contents.
                _settingsValue.SurveillanceCameraList = SurveillanceCameraList.ToList<SurveillanceCamera>();

                ContainerLocator.Container.Resolve<INCheckSettings>().Settings = _settingsValue;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            finally
            {
                RaisePropertyChanged(nameof(SurveillanceCameraDescription));
                AddEditNetworkCameraUserControlViewModel = null;
            }
        }
        /// <summary>
        /// Merges a scanner by HardwareId in the same way as UpdateSurveillanceCameras, copying
        /// every serial setting field. The finally block clears the child view model and refreshes
        /// the count text.
        /// </summary>
        public void UpdateSerialScanners(SerialScanner serialScanner)
        {
            try
            {
                var scanObj = SerialScannerList.Where(x => x.HardwareId == serialScanner.HardwareId).FirstOrDefault();

                if (scanObj != null)
                {
                    scanObj.Name = serialScanner.Name;
                    scanObj.BaudRate = serialScanner.BaudRate;
                    scanObj.ComPort = serialScanner.ComPort;
                    scanObj.DataBits = serialScanner.DataBits;
                    scanObj.Parity = serialScanner.Parity;
                    scanObj.StopBits = serialScanner.StopBits;
                    scanObj.Type = serialScanner.Type;
                }
                else
                {
                    scanObj = new SerialScanner
                    {
                        Name = serialScanner.Name,
                        BaudRate = serialScanner.BaudRate,
                        ComPort = serialScanner.ComPort,
                        DataBits = serialScanner.DataBits,
                        Parity = serialScanner.Parity,
                        StopBits = serialScanner.StopBits,
                        Type = serialScanner.Type,
                        HardwareId = serialScanner.HardwareId,
                    };

                    SerialScannerList.Add(scanObj);
                    SelectedSerialScanner = scanObj;
                }

                _settingsValue.SerialScannerList = SerialScannerList.ToList<SerialScanner>();

                ContainerLocator.Container.Resolve<INCheckSettings>().Settings = _settingsValue;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            finally
            {
                AddEditSerialScannerUserControlViewModel = null;
                RaisePropertyChanged(nameof(SerialScannersDescription));
            }
        }
        /// <summary>
        /// Edits a copy of the selected scanner, so changes made in the child view model reach the
        /// list only through UpdateSerialScanners. SelectedSerialScanner must be set before this
        /// runs, as its fields are read directly. The child gets true where the add command passes
        /// false.
        /// </summary>
        private void EditSerialScannerCommandExecute()
        {
            SerialScanner PSerialScanner = new SerialScanner
            {
                Name = SelectedSerialScanner.Name,
                Type = SelectedSerialScanner.Type,
                BaudRate = SelectedSerialScanner.BaudRate,
                ComPort = SelectedSerialScanner.ComPort,
                DataBits = SelectedSerialScanner.DataBits,
                HardwareId = SelectedSerialScanner.HardwareId,
                Parity = SelectedSerialScanner.Parity,
                StopBits = SelectedSerialScanner.StopBits
            };

            AddEditSerialScannerUserControlViewModel = new AddEditSerialScannerUserControlViewModel(this, PSerialScanner, true);
        }

        /// <summary>
        /// Same copy-then-edit flow for cameras. SelectedSurveillanceCamera must be set before this
        /// runs. The copy keeps the HardwareId so that UpdateSurveillanceCameras can find the
        /// original.
        /// </summary>
        private void EditCameraCommandExecute()
        {
            SurveillanceCamera SCamera = new SurveillanceCamera
            {
                HardwareId = SelectedSurveillanceCamera.HardwareId,
                Name = SelectedSurveillanceCamera.Name,
                UpdatedAt = SelectedSurveillanceCamera.UpdatedAt,
                Url = SelectedSurveillanceCamera.Url
            };

            AddEditNetworkCameraUserControlViewModel = new AddEditNetworkCameraUserControlViewModel(this, SCamera, true);
        }

        /// <summary>
        /// Seeds a new barcode scanner with 9600 baud, 8 data bits, no parity and one stop bit. The
        /// COM port is the first name returned by SerialPort.GetPortNames, or an empty string when
        /// the machine reports no ports. No HardwareId is assigned here.
        /// </summary>
        private void AddSerialScannerCommandExecute()
        {
            var ports = SerialPort.GetPortNames().ToList();
            AddEditSerialScannerUserControlViewModel =
                new AddEditSerialScannerUserControlViewModel(this,
                new SerialScanner
                {
                    Type = PeripheralType.BARCODE,
                    ComPort = ports.Count > 0 ? ports[0] : "",
                    BaudRate = 9600,
                    Parity = Parity.None,
                    StopBits = StopBits.One,
                    DataBits = 8
                }, false);
        }
        /// <summary>
        /// Copies each stored camera into a new object, so edits to list items do not touch the
        /// stored settings objects until the list is written back.
        /// </summary>
        private void LoadSurveillanceCameraList()
        {
            foreach (var surveillanceCamera in _settingsValue.SurveillanceCameraList)
            {
                SurveillanceCameraList.Add(new SurveillanceCamera
                {
                    HardwareId = surveillanceCamera.HardwareId,
                    Name = surveillanceCamera.Name,
                    UpdatedAt = surveillanceCamera.UpdatedAt,
                    Url = surveillanceCamera.Url
                });
            }
        }
        /// <summary>
        /// Same field-by-field copy for serial scanners, including DataBits and HardwareId.
        /// </summary>
        private void LoadSerialScanners()
        {
            foreach (var serialScanner in _settingsValue.SerialScannerList)
            {
                SerialScannerList.Add(new SerialScanner
                {
                    Type = serialScanner.Type,
                    Name = serialScanner.Name,
                    ComPort = serialScanner.ComPort,
                    BaudRate = serialScanner.BaudRate,
                    Parity = serialScanner.Parity,
                    StopBits = serialScanner.StopBits,
                    HardwareId = serialScanner.HardwareId,
                    DataBits = serialScanner.DataBits
                });
            }
        }
        /// <summary>
        /// Queries WMI Win32_VideoController and keeps only controllers whose Description contains
        /// the vendor string shown, matched case-insensitively. Any exception is logged and
        /// whatever was collected so far is returned, so a failed query usually looks the same as
        /// having no matching GPU.
        /// </summary>
        private Dictionary<int, string> GetGPUList()
        {
            Dictionary<int, string> GpuList = new Dictionary<int, string>();
            try
            {
                using (ManagementObjectSearcher MOS = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController"))
                using (ManagementObjectCollection results = MOS.Get())
                {
                    int id = 0;
                    foreach (var manageObj in results)
                    {
                        var dict = (ManagementObject)manageObj;
                        foreach (var property in dict.Properties)
                        {
                            // Only the Description property is examined. It is logged for every
                            // controller, matched or not.
                            if (property.Name == "Description")
                            {
                                _logger.Info(string.Format("GPU : {0}", property.Value));
                                if (property.Value.ToString().IndexOf("NVIDIA", StringComparison.CurrentCultureIgnoreCase) >= 0)
                                {
                                    GpuList.Add(id, property.Value.ToString());
                                }
                            }
                        }
                        // The counter advances for every controller, matched or not, so keys are
                        // positions among all controllers. For example, with a non-matching
                        // controller first and a matching one second, the result is {1:
                        // description}.
                        id++;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            return GpuList;
        }
        /// <summary>
        /// Removes the camera only if the parameter is a SurveillanceCamera already in the list,
        /// using the type's equality for Contains and Remove. The list is persisted and the count
        /// text refreshed even when nothing was removed. Failures are logged, not rethrown.
        /// </summary>
        private void DeleteCameraCommandExecute(object obj)
        {
            try
            {
                if (obj != null)
                {
                    var selectedCam = obj as SurveillanceCamera;
                    if (selectedCam != null)
                    {
                        if (SurveillanceCameraList.Contains(selectedCam))
                        {
                            SurveillanceCameraList.Remove(selectedCam);
                        }
                    }
                }

                _settingsValue.SurveillanceCameraList = SurveillanceCameraList.ToList<SurveillanceCamera>();

                ContainerLocator.Container.Resolve<INCheckSettings>().Settings = _settingsValue;

                RaisePropertyChanged(nameof(SurveillanceCameraDescription));
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }
        /// <summary>
        /// Same remove-then-persist flow for serial scanners, refreshing SerialScannersDescription.
        /// </summary>
        private void DeleteSerialScannerCommandExecute(object obj)
        {
            try
            {
                if (obj != null)
                {
                    var selectedScanner = obj as SerialScanner;
                    if (selectedScanner != null)
                    {
                        if (SerialScannerList.Contains(selectedScanner))
                        {
                            SerialScannerList.Remove(selectedScanner);
                        }
                    }
                }

                _settingsValue.SerialScannerList = SerialScannerList.ToList<SerialScanner>();

                ContainerLocator.Container.Resolve<INCheckSettings>().Settings = _settingsValue;

                RaisePropertyChanged(nameof(SerialScannersDescription));
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }
        /// <summary>
        /// Opens the child view model in add mode with an empty camera that already carries an
        /// unused HardwareId.
        /// </summary>
        private void AddCameraCommandExecute()
        {
            var availableCamIndex = GetAvailableIndexForCam();
            AddEditNetworkCameraUserControlViewModel =
                new AddEditNetworkCameraUserControlViewModel(this, new SurveillanceCamera { HardwareId = availableCamIndex }, false);
        }
        /// <summary>
        /// Returns the smallest n for which "IPCamera_n" is not yet used as a HardwareId, so
        /// numbers freed by deletions are reused. For example, with IPCamera_0 and IPCamera_2
        /// present, the loop stops at 1 and returns IPCamera_1.
        /// </summary>
        private string GetAvailableIndexForCam()
        {
            int id = 0;
            while (SurveillanceCameraList.Any(x => x.HardwareId == "IPCamera_" + id.ToString()))
            {
                id++;
            }

            return "IPCamera_" + id.ToString();
        }
        /// <summary>
        /// Does nothing when the path is blank. The device is looked up by
        /// _settingsValue.ExternalScanner, which the ExternalScannerPath setter keeps equal to the
        /// property once loading is over. A missing instance shows a warning, and any exception is
        /// shown to the user rather than logged.
        /// </summary>
        private void ConfigureExternalScannerCommandExecute(object obj)
        {
            if (!string.IsNullOrWhiteSpace(ExternalScannerPath))
            {
                try
                {
                    var device = Neurotec.NCheck.PeripheralSDK.ExternalCaptureDevice.GetDeviceInstance(_settingsValue.ExternalScanner);
                    if (device != null)
                    {
                        device.Configure(null);
                    }
                    else
                    {
                        MessageBox.Show("No configuration", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error:" + ex.Message);
                }
            }
        }

        /// <summary>
        /// ShowDialog returns a nullable bool, so comparing it with true treats both cancel and
        /// null as no choice. In that case the path is left unchanged. Only .dll files are offered.
        /// </summary>
        private void BrowseExternalScannerCommandExecute(object obj)
        {
            var openFile = new Microsoft.Win32.OpenFileDialog { Filter = "dll files (*.dll)|*.dll" };
            if (openFile.ShowDialog() != true)
            {
                return;
            }

            ExternalScannerPath = openFile.FileName;
        }
        /// <summary>
        /// Only logs and undoes nothing. Values already written through setters, the update methods
        /// and the delete commands remain in INCheckSettings.
        /// </summary>
        private void CancelCommandExecute()
        {
            _logger.Info("Ignore surveillance setting changes.");
        }

        /// <summary>
        /// Stops on the first validation error without writing anything. Otherwise it writes every
        /// option and both lists in one pass, stores any negative GPUIndex as 0, pushes the
        /// Settings object, and then closes the enclosing dialog host with this instance as the
        /// command parameter.
        /// </summary>
        private void SaveCommandExecute()
        {
            if (!IsDataValid())
            {
                return;
            }

            _settingsValue.SurveillanceCameraList = SurveillanceCameraList.ToList<SurveillanceCamera>();
            _settingsValue.UseLocalCameras = UseLocalCameras;
            _settingsValue.UseNVIDIAGPU = UseNVIDIAGPU;
            _settingsValue.DetermineAge = DetermineAge;
            _settingsValue.DetermineGender = DetermineGender;
            _settingsValue.DetectGlasses = DetectGlasses;
            _settingsValue.ShowFaceAttributes = ShowFaceAttributes;
            _settingsValue.GPUIndex = GPUIndex < 0 ? 0 : GPUIndex;
            _settingsValue.ShowCameraGuidanceMessage = ShowCameraGuidanceMessage;
            _settingsValue.CameraGuidanceMessage = CameraGuidanceMessage;
            _settingsValue.ExternalScanner = ExternalScannerPath;
            _settingsValue.SerialScannerList = SerialScannerList.ToList();
            ContainerLocator.Container.Resolve<INCheckSettings>().Settings = _settingsValue;
            MaterialDesignThemes.Wpf.DialogHost.CloseDialogCommand.Execute(this, null);
        }

        /// <summary>
        /// Checks rules in order and stops at the first failure. The guidance message may have at
        /// most 25 characters, but only on non-surveillance clients with the message shown; a
        /// 26-character message fails. Every camera needs a non-blank name and URL and a name
        /// unique by exact, case-sensitive comparison, so "Gate" and "gate" both pass. Every
        /// scanner needs a non-blank name.
        /// </summary>
        private bool IsDataValid()
        {
            if (!IsSurveillance && ShowCameraGuidanceMessage && CameraGuidanceMessage.Length > 25)
            {
                ErrorMessage = "Maximum character count for camera guidance message should be 25";
                return false;
            }

            for (int i = 0; i < SurveillanceCameraList.Count; i++)
            {
                if (string.IsNullOrWhiteSpace(SurveillanceCameraList[i].Name) || string.IsNullOrWhiteSpace(SurveillanceCameraList[i].Url))
                {
                    ErrorMessage = Resource.EmptyCameraNameOrURLIsNotAllowed_Str;
                    return false;
                }

                // A count above 1 means another camera has the same name; counting includes the
                // camera itself.
                if (SurveillanceCameraList.Where(x => x.Name == SurveillanceCameraList[i].Name).Count() > 1)
                {
                    ErrorMessage = Resource.DuplaicateCameraNamesAreNotAllowed_Str;
                    return false;
                }
            }

            for (int i = 0; i < SerialScannerList.Count; i++)
            {
                if (string.IsNullOrWhiteSpace(SerialScannerList[i].Name))
                {
                    ErrorMessage = Resource.SerialScannerEmptySerialScannerNamesAreNotAllowed_Str;
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Creates the child view model only once, then resets it on every call. UerInstruction
        /// gets the default-password warning resource when DBUtils.IsPassword returns true for the
        /// literal shown, and null otherwise.
        /// </summary>
        private void LoadPasswordChangeUserControlViewModel()
        {
            if (DatabaseEncyptionPasswordViewModel == null)
            {
                DatabaseEncyptionPasswordViewModel = new PasswordChangeUserControlViewModel();
            }
            DatabaseEncyptionPasswordViewModel.Reset();
            DatabaseEncyptionPasswordViewModel.UerInstruction = DBUtils.IsPassword("123456") ? Resource.DefaultDBPasswordWarnning_Description_Str : null;
        }
        /// <summary>
        /// Resolves the settings and client info fresh, then picks the database path by service
        /// type: the standalone path for Cloud and the offline path otherwise, including when
        /// settings are null. ChangePassword's nullable result selects one of three outcomes: true
        /// means success, false means the password was rejected, and null means an error.
        /// </summary>
        private void SavePasswordDbCommandExecute()
        {
            Settings set = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            ClientInfo client = ContainerLocator.Container.Resolve<ClientInfo>();
            bool? result = DBUtils.ChangePassword(set != null && set.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.Cloud ?
                    DbHelper.GetStandaloneDbPath(client, set) : DbHelper.GetOfflineDbPath(client, set),
                    DatabaseEncyptionPasswordViewModel.NewPasswordDb, DatabaseEncyptionPasswordViewModel.CurrentPasswordDb);
            if (result == true)
            {
                // The reload runs first, so the score and success message set after it are the
                // last values the child view model receives.
                LoadPasswordChangeUserControlViewModel();
                DatabaseEncyptionPasswordViewModel.PasswordScore = 20;
                DatabaseEncyptionPasswordViewModel.PasswordErrorMessageDb = Resource.PasswordChangedSuccessfully_Str;
            }
            else if (result == false)
            {
                DatabaseEncyptionPasswordViewModel.PasswordScore = 0;
                DatabaseEncyptionPasswordViewModel.PasswordErrorMessageDb = Resource.InvalidPassword_Str;
            }
            else
            {
                DatabaseEncyptionPasswordViewModel.PasswordScore = 0;
                DatabaseEncyptionPasswordViewModel.PasswordErrorMessageDb = Resource.ErrorOccurredWhileChangingPassword_Str;
            }
        }
    }
}

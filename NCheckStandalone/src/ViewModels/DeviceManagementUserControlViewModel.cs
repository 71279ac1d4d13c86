/*
 * Lists a device's peripherals for a WPF view and lets the user rename a peripheral or change its
 * status through a dialog in standalone mode. The edit dialog's closing handler writes the change
 * into the shared settings and publishes an UPDATE_DEVICE request on the event aggregator, keeping
 * the payload it sent. The response handler ignores every payload except that one, stores the
 * settings back, reloads the bound list and reselects the first peripheral. Unloaded must run when
 * the view goes away so that responses stop reaching this instance.
 */
using MaterialDesignThemes.Wpf;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Common.UI.EventAggregators;
using NCheckStandalone.Views;

namespace NCheckStandalone.ViewModels
{
    public class DeviceManagementUserControlViewModel : BindableBase
    {
        
        /// <summary>
        /// One logger shared by every instance, named after this class.
        /// </summary>
        private static readonly ILogger LOGGER = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IRegionManager _regionManager;

        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Resolved from the Prism container in the constructor rather than injected.
        /// </summary>
        private INCheckAdminService _adminApiService;
        
        /// <summary>
        /// Backing field for Settings; the constructor and FetchUpdatedperipheralList read it
        /// directly, and it is the same object the Settings property returns.
        /// </summary>
        private Settings _settings;
        public Settings Settings
        {
            get { return _settings; }
            set { SetProperty(ref _settings, value); }
        }
        
        /// <summary>
        /// Replaced only once in the constructor; later refreshes clear and refill this same
        /// instance, so existing bindings keep working.
        /// </summary>
        private ObservableCollection<Peripheral> _peripherals;

        public ObservableCollection<Peripheral> Peripherals
        {
            get { return _peripherals; }
            set { SetProperty(ref _peripherals, value); }
        }

        private Peripheral _activePeripheral;

        public Peripheral ActivePeripheral
        {
            get { return _activePeripheral; }
            set { SetProperty(ref _activePeripheral, value); }
        }
        
        private ObservableCollection<ServiceSetting> _serviceSetting;
        public ObservableCollection<ServiceSetting> ServiceSetting
        {
            get { return _serviceSetting; }
            set { SetProperty(ref _serviceSetting, value); }
        }

        public ICommand EditPeripheralCommand { get; set; }
        
        public ICommand RefreshPeripheralsCommand { get; set; }
        
        public ICommand UnLoadedCommand { get; set; }
        
        /// <summary>
        /// The last request this view model published; responses are matched against it with
        /// Equals, so replies to other senders' requests are ignored.
        /// </summary>
        NCheckDataServicePayload _deviceRegistrationRequestPayload;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DeviceManagementUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            // Navigation 
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;

            // Services come from the static container locator, so it must be initialised before
            // this view model is created.
            var container = ContainerLocator.Container;
            
            _adminApiService = container.Resolve<INCheckAdminService>();

            var ncheckSettings = container.Resolve<INCheckSettings>();
            
            _settings = ncheckSettings.Settings;

            // Outside standalone mode nothing is subscribed and the commands and Peripherals stay
            // null.
            if (_settings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.Standalone)
            {
                // ThreadOption.UIThread makes the handler run on the UI thread, where it changes
                // bound collections and properties.
                _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>()
                    .Subscribe(AdminAPICallResponseReceived, ThreadOption.UIThread);

                Settings = container.Resolve<INCheckSettings>().Settings;

                // Copies the peripherals from the settings into a new collection the view can
                // observe.
                Peripherals = new ObservableCollection<Peripheral>(Settings.RegistrationInfo.DeviceInfo.Peripherals);
                
                // Register ICommand members 
                EditPeripheralCommand = new DelegateCommand(EditPeripheral);
                RefreshPeripheralsCommand = new DelegateCommand(RefreshPeripheral);
                UnLoadedCommand = new DelegateCommand(Unloaded);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Unloaded()
        {
            // Pairs with the subscription made in the constructor.
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Unsubscribe(AdminAPICallResponseReceived);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AdminAPICallResponseReceived(NCheckDataServicePayload payiload)
        {
            try
            {

                // Only the reply to this instance's own stored request passes this check.
                if (payiload.Equals(_deviceRegistrationRequestPayload))
                {
                    if (payiload.Operation == NCheckOperation.UPDATE_DEVICE)
                    {
                        try
                        {
                            var response = payiload.Response as NCheckResponse<DeviceView>;

                            var ncheckSettings = ContainerLocator.Container.Resolve<INCheckSettings>();
                            // The settings are stored back whether or not the server reported
                            // success, so local edits stay in the shared settings either way.
                            ncheckSettings.Settings = Settings;

                            if (response.StatusCode == NCheckResponseStatus.SUCCESS)
                            {
                                // Reloads the bound list from the settings, which already hold the
                                // edited values.
                                FetchUpdatedperipheralList();
                            }
                            else
                            {
                                LOGGER.Error(response.StatusDescription);
                            }
                        }
                        catch (Exception ex)
                        {
                            LOGGER.Error(ex);
                        }
                        finally
                        {
                            // Runs after success, failure or an exception, so the selection always
                            // lands on the first peripheral, or on null when the list is empty.
                            if (Peripherals.Count > 0)
                            {
                                ActivePeripheral = Peripherals.FirstOrDefault();
                            }
                            else
                            {
                                ActivePeripheral = null;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LOGGER.Error($"Error in AdminAPICallResponseReceived");
                LOGGER.Error(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshPeripheral()
        {
            FetchUpdatedperipheralList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void EditPeripheral()
        {
            // The edit view model gets the current ActivePeripheral, so the peripheral being
            // edited is the one selected when the command runs.
            var peripheralEditUserControl = new PeripheralEditUserControl()
            {
                DataContext = new PeripheralEditUserControlViewModel(_regionManager, _eventAggregator, ActivePeripheral)
            };

            try
            {
                // Shows the editor in the dialog host named "RootDialog"; any change is handled by
                // DisplayDialogOperation when the dialog closes.
                var result = await DialogHost.Show(peripheralEditUserControl, "RootDialog", DisplayDialogOperation);
            }
            catch (Exception ex)
            {
                LOGGER.Error(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DisplayDialogOperation(object sender, DialogClosingEventArgs eventArgs)
        {
            try
            {
                if (eventArgs != null)
                {
                    if (eventArgs.Parameter != null)
                    {
                        // A parameter that is not the edit view model, or no parameter at all,
                        // closes the dialog without changing anything.
                        if (eventArgs.Parameter is PeripheralEditUserControlViewModel viewModel)
                        {
                            var editedPeripheral = viewModel.EditedPeripheral;

                            // The settings entry with the same PeripheralID is found and updated
                            // in place; for example, if the dialog returns ID 3 with a new name,
                            // the entry with ID 3 in DeviceInfo gets that name and status.
                            var peripheral = Settings.RegistrationInfo.DeviceInfo.Peripherals
                                .Where(x => x.PeripheralID == editedPeripheral.PeripheralID).FirstOrDefault();

                            peripheral.PeripheralName = editedPeripheral.PeripheralName;
                            peripheral.Status = editedPeripheral.Status;

                            // The whole DeviceInfo is sent, not just the edited peripheral, and
                            // the payload is kept so the response handler can recognise its reply.
                            _deviceRegistrationRequestPayload = new NCheckDataServicePayload()
                            {
                                Operation = NCheckOperation.UPDATE_DEVICE,
                                Request = Settings.RegistrationInfo.DeviceInfo,
                            };

                            _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(_deviceRegistrationRequestPayload);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LOGGER.Error(ex);
                // On any error the selection is reset, as in the response handler.
                if (Peripherals.Count > 0)
                {
                    ActivePeripheral = Peripherals.FirstOrDefault();
                }
                else
                {
                    ActivePeripheral = null;
                }
            }
            finally
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FetchUpdatedperipheralList()
        {
            // Clearing and re-adding keeps the same collection instance that the view is bound to.
            Peripherals.Clear();
            Peripherals.AddRange(_settings.RegistrationInfo.DeviceInfo.Peripherals);
        }
    }
}

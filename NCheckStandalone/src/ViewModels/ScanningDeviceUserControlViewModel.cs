/*
 * Offers two commands that show the HID device detector in the dialog host identified as
 * "RootDialog", one with SerialMode set and one with defaults. Each command awaits DialogHost.Show
 * and logs any exception. Closing the dialog triggers no further action.
 */
namespace NCheckStandalone.ViewModels
{
	using Common.UI.Views;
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
    using System.Reflection;
    using System.Windows.Input;

    public class ScanningDeviceUserControlViewModel : BindableBase
    {
        private static readonly ILogger ScopedLog = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IRegionManager regionManager;
        private readonly IEventAggregator eventAggregator;
        private INCheckAdminService adminService;
        private Settings observationSettings;

        public ICommand USBDeviceRegisterCommand { get; set; }
        
        public ICommand SerialDeviceRegisterCommand { get; set; }
        
        public ScanningDeviceUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;         
            // Services come from the static Prism ContainerLocator, so the container must be set
            // up with both registrations before construction, or Resolve throws.
            var container = ContainerLocator.Container;
            adminService = container.Resolve<INCheckAdminService>();
            observationSettings = container.Resolve<INCheckSettings>().Settings;
            USBDeviceRegisterCommand = new DelegateCommand(OnExecuteAddUnitCommand);
            SerialDeviceRegisterCommand = new DelegateCommand(OnExecuteSerialSearchCommand);
        }

        /// <summary>
        /// async void so it can back a parameterless DelegateCommand; the caller cannot observe its
        /// exceptions, so they are caught and logged here.
        /// </summary>
        private async void OnExecuteSerialSearchCommand()
        {
            try
            {
                // SerialMode = true is the only difference from the USB command's dialog.
                var hidDeviceDetectorUserControl = new HIDDeviceDetectorUserControl { SerialMode = true };
                // If no loaded DialogHost has the identifier "RootDialog", Show throws and the
                // exception is logged.
                await DialogHost.Show(hidDeviceDetectorUserControl, "RootDialog", ClosingEventHandler);
            }
            catch (Exception ex)
            {
                ScopedLog.Error(ex);
            }
        }

        /// <summary>
        /// Called when [execute add unit command].
        /// </summary>
        private async void OnExecuteAddUnitCommand()
        {
            try
            {
                var hidDeviceDetectorUserControl = new HIDDeviceDetectorUserControl();
                await DialogHost.Show(hidDeviceDetectorUserControl, "RootDialog", ClosingEventHandler);
            }
            catch (Exception ex)
            {
                ScopedLog.Error(ex);
            }
        }

        /// <summary>
        /// Intentionally empty: closing is never cancelled or inspected, so the dialog just closes.
        /// </summary>
        private void ClosingEventHandler(object sender, DialogClosingEventArgs eventArgs)
        {
        }
    }
}

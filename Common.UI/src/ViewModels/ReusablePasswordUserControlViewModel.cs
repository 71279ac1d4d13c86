/*
 * Backs a password entry control. SubmitPasswordCommand receives the command parameter, reads and
 * clears a PasswordBox when one is passed, and hands a non-empty password to OnPasswordSubmitEvent
 * subscribers along with this view model. The stored Password is cleared again after the handlers
 * return, so it holds the value only for the length of the call.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Common.UI.Domain;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Service.Keyboard;
using NCheck.Core.LoggerUtil;


namespace Common.UI.ViewModels
{
    public class ReusablePasswordUserControlViewModel : BindableBase, PeripheralBase
    {
        private readonly IRegionManager _regionManager;

        private ILicensingService _licensingService;
        private Peripheral _peripheralInfo;

        public ICommand SubmitPasswordCommand { get; set; }

        public Peripheral PeripheralInfo
        {
            get => _peripheralInfo;
            set => SetProperty(ref _peripheralInfo, value);
        }
        private IKeyboardScanner _currentPasswordScanner;

        public IKeyboardScanner CurrentPasswordScanner
        {
            get => _currentPasswordScanner;
            set => SetProperty(ref _currentPasswordScanner, value);
        }

        private Peripheral _peripheral;

        public Peripheral Peripheral
        {
            get { return _peripheral; }
            set { SetProperty(ref _peripheral, value); }
        }

        private string _password;

        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        /// <summary>
        /// A plain auto-property, so setting it raises no change notification, unlike the other
        /// bound properties.
        /// </summary>
        public string EventStatusMessage { get; set; }

        public event Action<string, ReusablePasswordUserControlViewModel> OnPasswordSubmitEvent; 

        public ReusablePasswordUserControlViewModel(IRegionManager regionManager)
        {
            var container = ContainerLocator.Container;
            _regionManager = regionManager;
            _licensingService = container.Resolve<ILicensingService>();
            SubmitPasswordCommand = new DelegateCommand<object>(SubmitPassword);
        }


        /// <summary>
        /// If the parameter is not a PasswordBox, whatever Password already holds is submitted. The
        /// box is emptied before the event is raised, so it is cleared even if a handler throws.
        /// </summary>
        private void SubmitPassword(object x)
        {
            if (x is PasswordBox b)
            {
                Password = b.Password;
                b.Password = "";
            }

            if (!string.IsNullOrEmpty(Password))
            {
                OnPasswordSubmitEvent?.Invoke(Password, this);
                Password = "";
            }
        }


        public void SetResult(bool value, bool continueCapture = true)
        {
        }

    }
}

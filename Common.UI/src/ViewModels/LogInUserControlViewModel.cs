/*
 * View model for a dialog that asks for the kiosk exit code. Each edit in the password box copies
 * its text into ExitCode through PasswordChangedCommand, and ExitCommand checks it against the
 * KIOSK_MODE_EXIT_CODE setting. A match closes the enclosing DialogHost. A mismatch shows a
 * message in StatusMessage. Either way, the typed code and the box are cleared.
 */
using NCheck.Core.Resources;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using DialogHost = MaterialDesignThemes.Wpf.DialogHost;
using PasswordBox = System.Windows.Controls.PasswordBox;
using System;
using System.Windows.Input;
using Prism.Commands;
using NCheck.Core.Util;
using NCheck.Core.Model;

namespace Common.UI.ViewModels
{
    public class LogInUserControlViewModel : BindableBase
    {
        private string _exitCode;
        public string ExitCode { get => _exitCode; set => SetProperty(ref _exitCode, value); }
        private string _statusMessage;
        public string StatusMessage { get => _statusMessage; set => SetProperty(ref _statusMessage, value); }
        public ICommand ExitCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand PasswordChangedCommand { get; set; }

        public LogInUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            ExitCommand = new DelegateCommand<object>(Exit);
            CancelCommand = new DelegateCommand(CancelLogIn);
            PasswordChangedCommand = new DelegateCommand<object>(PasswordChanged);
            StatusMessage = "";
            ExitCode = "";
        }

        private void PasswordChanged(object x)
        {
            PasswordBox passwordBox = (PasswordBox)x;
            // A null parameter leaves ExitCode unchanged.
            if (passwordBox != null)
            {
                ExitCode = passwordBox.Password;
            }
        }

        private void CancelLogIn()
        {

        }

        private void Exit(object obj)
        {
            PasswordBox passwordBox = (PasswordBox)obj;
            if (ValidateDataAndLogin())
            {
                // Clears the typed code and the message before the dialog closes.
                ExitCode = "";
                StatusMessage = "";
                DialogHost.CloseDialogCommand.Execute(this, null);
            }
            else
            {
                ExitCode = "";
            }
            // Runs after both outcomes, so a rejected attempt also empties the box.
            passwordBox.Password = "";
        }

        private bool ValidateDataAndLogin()
        {
            try
            {
                ServiceSetting deviceNoPing = DeviceSettingsUtils.GetValueFor(ServiceSettingKey.KIOSK_MODE_EXIT_CODE);
                // When no exit code is configured, any input is accepted, including an empty one.
                if (deviceNoPing == null)
                    return true;

                // This is an exact string comparison, so a stored "1234" rejects a typed "1234 ".
                if (deviceNoPing.Value == this.ExitCode)
                {
                    return true;
                }
                else
                {
                    StatusMessage = Resource.IncorrectExitCode_Str;
                    return false;
                }
            }
            catch (Exception e)
            {
                // A failure while reading the setting is shown to the user and counts as a
                // rejected code.
                StatusMessage = e.Message;
                return false;
            }
        }

    }
}

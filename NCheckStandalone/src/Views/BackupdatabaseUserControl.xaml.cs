/*
 * Code-behind that runs the view model's unload command. On password edits, it copies both
 * password boxes into the view model and recomputes whether the backup form is complete.
 */
using NCheck.Core.Util.URLUtils;
using NCheckStandalone.ViewModels;
using System;
using System.Windows;

namespace NCheckStandalone.Views
{
	/// <summary>
	/// Interaction logic for BackupdatabaseUserControl.xaml
	/// </summary>
	public partial class BackupdatabaseUserControl
	{
		public BackupdatabaseUserControl()
		{
			InitializeComponent();
			Unloaded += (s, e) => (DataContext as BackupdatabaseUserControlViewModel)?.UnLoadedCommand.Execute(null);
		}

        /// <summary>
        /// WPF's PasswordBox.Password cannot be bound, so it is read here. IsDataValid is true only
        /// when the path box holds non-blank text and PasswordPolicy.ValidatePwd accepts both
        /// passwords.
        /// </summary>
        private void Pwbox_PasswordChanged(object sender, EventArgs e)
        {
            // A hard cast throws InvalidCastException for another type. A null DataContext instead
            // fails on the next line.
            BackupdatabaseUserControlViewModel dc = (BackupdatabaseUserControlViewModel) DataContext;

            dc.Password = pwbox.Password;
            dc.ConfirmPassword = confirmpwbox.Password;

            dc.IsDataValid = !string.IsNullOrWhiteSpace(BackUpPath.Text) && PasswordPolicy.ValidatePwd(pwbox.Password, confirmpwbox.Password);

        }
    }
}

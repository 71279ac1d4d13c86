/*
 * Code-behind that runs the view model's unload command. On each password edit, it pushes both
 * boxes into the view model and recomputes whether the export form is complete.
 */
using System;
using System.Windows;
using NCheckStandalone.ViewModels;
using NCheck.Core.Util.URLUtils;

namespace NCheckStandalone.Views
{
	/// <summary>
	/// Interaction logic for DataExportUserControl.xaml
	/// </summary>
	public partial class DataExportUserControl
	{
		public DataExportUserControl()
		{
			InitializeComponent();
			Unloaded += (s, e) => (DataContext as DataExportUserControlViewModel)?.UnLoadedCommand.Execute(null);
		}      

		private void Pwbox_PasswordChanged(object sender, EventArgs e)
		{
			DataExportUserControlViewModel dc = (DataExportUserControlViewModel)DataContext;

			dc.Password = pwbox.Password;
			dc.ConfirmPassword = confirmpwbox.Password;

			// Valid only with a non-blank export path and a password pair accepted by
			// PasswordPolicy.ValidatePwd.
			dc.IsDataValid = !string.IsNullOrWhiteSpace(PathText.Text) && PasswordPolicy.ValidatePwd(pwbox.Password, confirmpwbox.Password);
		}		
	}
}

using NCheckStandalone.ViewModels;
namespace NCheckStandalone.Views
{
    /// <summary>
    /// Interaction logic for DataImportUserControl.xaml
    /// </summary>
    public partial class DataImportUserControl
	{
		public DataImportUserControl()
		{
			InitializeComponent();
			Unloaded += (s, e) => (DataContext as DataImportUserControlViewModel)?.UnLoadedCommand.Execute(null);
		}

		private void PasswordBox_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
		{
			// The box's Tag holds the view model's command for this box; it is given the box.
			((sender as System.Windows.Controls.PasswordBox)?.Tag as System.Windows.Input.ICommand)?.Execute(sender);
		}
	}
}

/*
 * Code-behind that turns the control's Loaded and Unloaded events into calls of the view model's
 * commands, each with a null parameter.
 */
using NCheckStandalone.ViewModels;
namespace NCheckStandalone.Views
{
	/// <summary>
	/// Interaction logic for AddUnidentifiedIdDataUserControl.xaml
	/// </summary>
	public partial class AddUnidentifiedIdDataUserControl
	{
		public AddUnidentifiedIdDataUserControl()
		{
			InitializeComponent();
			// The as-cast with ?. skips the call whenever DataContext is null or not this view
			// model.
			Loaded += (s, e) => (DataContext as AddUnidentifiedIdDataUserControlViewModel)?.LoadedCommand.Execute(null);
			Unloaded += (s, e) => (DataContext as AddUnidentifiedIdDataUserControlViewModel)?.UnLoadedCommand.Execute(null);
		}
	}
}

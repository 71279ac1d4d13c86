/*
 * Code-behind that runs the view model's UnLoadedCommand, with a null parameter, when the control
 * unloads.
 */
using NCheckStandalone.ViewModels;
namespace NCheckStandalone.Views
{
	/// <summary>
	/// Interaction logic for BiometricReExtractionUserControl.xaml
	/// </summary>
	public partial class BiometricReExtractionUserControl
	{
        public BiometricReExtractionUserControl()
        {
            InitializeComponent();
            // Skipped when DataContext is null or not this view model.
            Unloaded += (s, e) => (DataContext as BiometricReExtractionUserControlViewModel)?.UnLoadedCommand.Execute(null);
        }
    }
}

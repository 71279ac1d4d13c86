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
        }
    }
}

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
		}
	}
}

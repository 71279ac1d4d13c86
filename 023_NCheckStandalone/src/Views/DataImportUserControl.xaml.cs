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
		}
	}
}

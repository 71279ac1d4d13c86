namespace NCheckStandalone.Views
{
    /// <summary>
    /// Interaction logic for PeripheralEditUserControl.xaml
    /// </summary>
    public partial class PeripheralEditUserControl
	{
        public PeripheralEditUserControl()
        {
            InitializeComponent();
        }       
    }
}

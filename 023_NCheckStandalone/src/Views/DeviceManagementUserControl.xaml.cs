namespace NCheckStandalone.Views
{
    /// <summary>
    /// Interaction logic for DeviceManagementUserControl.xaml
    /// </summary>
    public partial class DeviceManagementUserControl
    {
        public DeviceManagementUserControl()
        {
            InitializeComponent();
        }
    }
}

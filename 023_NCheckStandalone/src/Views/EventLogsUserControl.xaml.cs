namespace NCheckStandalone.Views
{
    /// <summary>
    /// Interaction logic for EventLogsUserControl.xaml
    /// </summary>
    public partial class EventLogsUserControl
    {
        public EventLogsUserControl()
        {
            InitializeComponent();
        }
    }
}

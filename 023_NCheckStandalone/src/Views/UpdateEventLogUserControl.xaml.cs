using System.Windows.Controls;

namespace NCheckStandalone.Views
{
    /// <summary>
    /// Interaction logic for UpdateEventLogUserControl.xaml
    /// </summary>
    public partial class UpdateEventLogUserControl : UserControl
    {
        public UpdateEventLogUserControl()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace NCheckStandalone.Views
{
    /// <summary>
    /// Interaction logic for LoginStandaloneUserControl.xaml
    /// </summary>
    public partial class LoginStandaloneUserControl : UserControl
    {
        public LoginStandaloneUserControl()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace CyviLin.Views
{
    /// <summary>
    /// Registers the client with a cloud, on-premises or standalone service; its view model is LoginUserControlViewModel
    /// </summary>
    public partial class LoginUserControl : UserControl
    {
        public LoginUserControl()
        {
            InitializeComponent();
        }
    }
}

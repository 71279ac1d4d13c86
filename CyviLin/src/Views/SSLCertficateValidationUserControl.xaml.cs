using System.Windows.Controls;

namespace CyviLin.Views
{
    /// <summary>
    /// The dialog that shows an untrusted server certificate and asks whether to accept it; its view model is SSLCertficateValidationUserControlViewModel
    /// </summary>
    public partial class SSLCertficateValidationUserControl : UserControl
    {
        public SSLCertficateValidationUserControl()
        {
            InitializeComponent();
        }
    }
}

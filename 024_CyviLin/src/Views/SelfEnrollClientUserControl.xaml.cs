using System.Windows.Controls;

namespace CyviLin.Views
{
    /// <summary>
    /// Asks an unidentified person to enrol and shows the outcome; its view model is SelfEnrollClientUserControlViewModel
    /// </summary>
    public partial class SelfEnrollClientUserControl : UserControl
    {
        public SelfEnrollClientUserControl()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace CyviLin.Views
{
    /// <summary>
    /// Assigns the faces of a group capture to the group's persons and records them; its view model is MultifaceManupilationUserControlViewModel
    /// </summary>
    public partial class MultifaceManupilationUserControl : UserControl
    {
        public MultifaceManupilationUserControl()
        {
            InitializeComponent();
        }
    }
}

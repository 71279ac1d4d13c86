using System.Windows.Controls;
using CyviLin.ViewModels;

namespace CyviLin.Views
{
    /// <summary>
    /// The self-enrolment dialog the attendance screen opens for a face that is pending approval
    /// </summary>
    public partial class SelfEnrollClientUserControl : UserControl
    {
        public SelfEnrollClientUserControl()
        {
            InitializeComponent();
            DataContext = new SelfEnrollClientUserControlViewModel();
        }
    }
}

/*
 * Code-behind for a reusable finger view; the constructor only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace Common.UI.Views
{
    /// <summary>
    /// Interaction logic for ReusableFingerUserControl.xaml
    /// </summary>
    public partial class ReusableFingerUserControl : UserControl
    {
        public ReusableFingerUserControl()
        {
            InitializeComponent();
        }
    }
}

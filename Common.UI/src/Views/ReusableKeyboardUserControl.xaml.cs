/*
 * Code-behind for a reusable keyboard view; the constructor only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace Common.UI.Views
{
    /// <summary>
    /// Interaction logic for ReusableKeyboardUserControl.xaml
    /// </summary>
    public partial class ReusableKeyboardUserControl : UserControl
    {
        public ReusableKeyboardUserControl()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a reusable password view; the constructor only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace Common.UI.Views
{
    /// <summary>
    /// Interaction logic for ReusablePasswordUserControl.xaml
    /// </summary>
    public partial class ReusablePasswordUserControl : UserControl
    {
        public ReusablePasswordUserControl()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind that only loads the XAML layout of the results view and adds no behaviour.
 */
using System.Windows.Controls;

namespace CyviLin.Views
{
    /// <summary>
    /// Interaction logic for MutlifaceResultsUserControl.xaml
    /// </summary>
    public partial class MutlifaceResultsUserControl : UserControl
    {
        public MutlifaceResultsUserControl()
        {
            InitializeComponent();
        }
    }
}

using NCheckStandalone.ViewModels;
using System.Windows.Controls;

namespace NCheckStandalone.Views
{
    /// <summary>
    /// Interaction logic for RestoreDatabaseUserControl.xaml
    /// </summary>
    public partial class RestoreDatabaseUserControl : UserControl
    {
        public RestoreDatabaseUserControl()
        {
            InitializeComponent();
        }
    }
}

using System.Windows;
using System.Windows.Controls;

namespace Common.UI.Views
{
    /// <summary>
    /// Interaction logic for RetryCancelDialogUserControl.xaml
    /// </summary>
    public partial class RetryCancelDialogUserControl : UserControl
    {
        public RetryCancelDialogUserControl()
        {
            InitializeComponent();
        }
    }
}

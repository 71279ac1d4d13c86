using System.Windows.Controls;

namespace ControPanelLiteUI.Views
{
    /// <summary>
    /// Interaction logic for FaceEnrollUserControl.xaml
    /// </summary>
    public partial class FaceEnrollUserControl : UserControl
    {
        public FaceEnrollUserControl()
        {
            InitializeComponent();
        }
    }
}

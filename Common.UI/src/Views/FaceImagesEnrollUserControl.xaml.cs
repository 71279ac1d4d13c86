using System.Windows;
using System.Windows.Controls;

namespace Common.UI.Views
{
    /// <summary>
    /// Interaction logic for FaceImagesEnrollUserControl.xaml
    /// </summary>
    public partial class FaceImagesEnrollUserControl : UserControl
    {
        public FaceImagesEnrollUserControl()
        {
            InitializeComponent();
        }
    }
}

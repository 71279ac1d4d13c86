using System.Windows;
using System.Windows.Controls;

namespace Common.UI.Views
{
    /// <summary>
    /// Interaction logic for IrisImagesEnrollUserControl.xaml
    /// </summary>
    public partial class IrisImagesEnrollUserControl : UserControl
    {
        public IrisImagesEnrollUserControl()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the finger image enrollment view; its constructor only loads the XAML-defined
 * layout through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Common.UI.Views
{
    /// <summary>
    /// Interaction logic for FingerImagesEnrollUserControl.xaml
    /// </summary>
    public partial class FingerImagesEnrollUserControl : UserControl
    {
        public FingerImagesEnrollUserControl()
        {
            this.InitializeComponent();
        }
    }
}

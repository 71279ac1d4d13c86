/*
 * Code-behind for the barcode and QR code capture view, whose constructor only loads its XAML
 * layout.
 */
using System.Windows.Controls;

namespace ControlPanelUI.Views
{
    /// <summary>
    /// Interaction logic for BarcodeQrCodeCaptureUserControl.xaml
    /// </summary>
    public partial class BarcodeQrCodeCaptureUserControl : UserControl
    {
        public BarcodeQrCodeCaptureUserControl()
        {
            InitializeComponent();
        }
    }
}

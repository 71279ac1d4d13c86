namespace CyviLin.Views;

/// <summary>
/// Interaction logic for CameraUserControl.xaml
/// </summary>
public partial class CameraUserControl : System.Windows.Controls.UserControl
{
    public CameraUserControl()
    {
        InitializeComponent();
    }
}

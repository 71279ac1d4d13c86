namespace CyviLin.Views;

/// <summary>
/// Interaction logic for FpScannersUserControl.xaml
/// </summary>
public partial class FpScannersUserControl : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
{
    public FpScannersUserControl()
    {
        InitializeComponent();
    }
}

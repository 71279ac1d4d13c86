using System.Windows.Controls;

namespace CyviLin.Views
{
    /// <summary>
    /// The dialog that asks for a comment to record an event outside the permitted locations; its view model is LocationRestrictionByPassMessageUserControlViewModel
    /// </summary>
    public partial class LocationRestrictionByPassMessageUserControl : UserControl
    {
        public LocationRestrictionByPassMessageUserControl()
        {
            InitializeComponent();
        }
    }
}

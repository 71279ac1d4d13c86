using CyviLin.ViewModels;

namespace CyviLin.Views
{
    /// <summary>
    /// Interaction logic for PersonalReportUserControl.xaml
    /// </summary>
    public partial class PersonalReportUserControl
    {
        public PersonalReportUserControl()
        {
            InitializeComponent();
        }
    }
}

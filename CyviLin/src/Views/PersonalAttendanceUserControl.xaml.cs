using CyviLin.ViewModels;

namespace CyviLin.Views
{
    /// <summary>
    /// Interaction logic for PersonalAttendanceUserControl.xaml
    /// </summary>
    public partial class PersonalAttendanceUserControl
    {
        public PersonalAttendanceUserControl()
        {
            InitializeComponent();
        }
    }
}

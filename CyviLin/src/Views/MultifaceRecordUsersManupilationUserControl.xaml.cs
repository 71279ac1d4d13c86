/*
 * Code-behind that only loads the XAML layout of the record-users view and holds no other logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace CyviLin.Views
{
    /// <summary>
    /// Interaction logic for MultifaceRecordUsersManupilationUserControl.xaml
    /// </summary>
    public partial class MultifaceRecordUsersManupilationUserControl : UserControl
    {
        public MultifaceRecordUsersManupilationUserControl()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace NCheckStandalone.Views {
    public partial class UserManagementUserControl : UserControl {
        public UserManagementUserControl() {
            InitializeComponent();
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using NCheckStandalone.ViewModels;

namespace NCheckStandalone.Views
{
    /// <summary>
    /// Interaction logic for PasswordChangeUserControl.xaml
    /// </summary>
    public partial class PasswordChangeUserControl
    {
        public PasswordChangeUserControl()
        {
            InitializeComponent();
        }
    }
}

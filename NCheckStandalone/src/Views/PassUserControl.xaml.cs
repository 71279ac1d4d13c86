/*
 * Code-behind that only builds the control from its XAML. It adds no event handling or view-model
 * calls.
 */
using NCheckStandalone.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace NCheckStandalone.Views
{
    /// <summary>
    /// Interaction logic for PassUserControl.xaml
    /// </summary>
    public partial class PassUserControl
    {
        public PassUserControl()
        {
            InitializeComponent();
        }
    }
}

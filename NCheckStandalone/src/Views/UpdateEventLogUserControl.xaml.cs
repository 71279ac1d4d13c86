/*
 * Code-behind for the event log update view. When the control unloads, it runs the view model's
 * UnLoadedCommand if the DataContext is that view model.
 */
using NCheckStandalone.ViewModels;
using System.Windows.Controls;

namespace NCheckStandalone.Views
{
    /// <summary>
    /// Interaction logic for UpdateEventLogUserControl.xaml
    /// </summary>
    public partial class UpdateEventLogUserControl : UserControl
    {
        public UpdateEventLogUserControl()
        {
            InitializeComponent();
            Unloaded += (s, e) => (DataContext as UpdateEventLogUserControlViewModel)?.UnLoadedCommand.Execute(null);
        }
    }
}

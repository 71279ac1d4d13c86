/*
 * Code-behind for the control panel view. When loaded, it passes itself to the view model's
 * ControlPanelLoadedCommand, giving the view model the control.
 */
using MaterialDesignThemes.Wpf;
using NCheckStandalone.ViewModels;
using Prism.Regions;
using System.Windows.Controls;


namespace NCheckStandalone.Views {
    public partial class StandaloneControlPanel : UserControl {
        public StandaloneControlPanel() {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as StandaloneControlPanelViewModel)?.ControlPanelLoadedCommand.Execute(this);
        }
    }
}

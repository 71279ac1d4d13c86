using NCheckControlPanel.ViewModels;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
namespace NCheckControlPanel.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public class MainWindow : Window
    {
        private bool _contentLoaded;

        public MainWindow()
        {


            InitializeComponent();
            Closed += (sender, e) => (DataContext as MainWindowViewModel)?.WindowClosedCommand.Execute(null);
        }

        [DebuggerNonUserCode()]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/NCheckControlPanel;component/views/mainwindow.xaml", System.UriKind.Relative);

#line 14 "..\..\..\..\Views\MainWindow.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);

#line default
#line hidden
        }
    }
}

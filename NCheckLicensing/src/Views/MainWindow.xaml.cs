/*
 * Hands the window's Loaded event to MainWindowViewModel.LoadedCommand, and does nothing if the
 * DataContext is another type or the command cannot execute.
 */
using System.Windows;

namespace NCheckLicensing.Views;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
        Loaded += OnLoaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        var command = (DataContext as ViewModels.MainWindowViewModel)?.LoadedCommand;
        if (command != null && command.CanExecute(null))
            command.Execute(null);
    }
}

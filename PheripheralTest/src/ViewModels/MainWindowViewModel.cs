/*
 * Holds the main window title as a bindable property with change notification.
 */
using Prism.Mvvm;

namespace PheripheralTest.ViewModels
{
    public class MainWindowViewModel : BindableBase
    {
        private string _title = "Prism Application";
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }
    }
}

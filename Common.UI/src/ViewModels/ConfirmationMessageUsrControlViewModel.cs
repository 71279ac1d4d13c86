using Prism.Mvvm;

namespace Common.UI.ViewModels
{
    public class ConfirmationMessageUsrControlViewModel : BindableBase
    {
        private string _message;

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public ConfirmationMessageUsrControlViewModel(string message)
        {
            Message = message;
        }
    }
}

/*
 * Holds the bindable message and the two button captions for a retry/cancel dialog; it has no
 * commands or logic, and each property raises change notification when set.
 */
using Prism.Mvvm;

namespace Common.UI.ViewModels
{
    public class RetryCancelDialogUserControlViewModel : BindableBase
    {

        private string _message;

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }
        private string _retryString;

        public string RetryString
        {
            get => _retryString;
            set => SetProperty(ref _retryString, value);
        }

        private string _cancelString;

        public string CancelString
        {
            get => _cancelString;
            set => SetProperty(ref _cancelString, value);
        }

        /// <summary>
        /// All three properties stay null until set.
        /// </summary>
        public RetryCancelDialogUserControlViewModel()
        {
        }
    }
}

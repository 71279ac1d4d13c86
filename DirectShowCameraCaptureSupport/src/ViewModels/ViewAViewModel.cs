/*
 * Bindable view model whose Message property raises change notification through SetProperty and
 * starts out with a fixed greeting text.
 */
using Prism.Mvvm;

namespace DirectShowCameraCaptureSupport.ViewModels
{
    public class ViewAViewModel : BindableBase
    {
        private string _message;
        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        public ViewAViewModel()
        {
            Message = "View A from your Prism Module";
        }
    }
}

/*
 * Holds one Message string, exposed as a plain property for binding.
 */
using Prism.Mvvm;

namespace NCheckTray.ViewModels
{
    public class MessageWindowViewModel : BindableBase
    {
        public MessageWindowViewModel()
        {

        }

        public string Message { get; set; }
    }
}

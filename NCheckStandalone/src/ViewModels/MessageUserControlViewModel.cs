/*
 * Holds a message for a view; setting Message raises no change notification.
 */
using Prism.Mvvm;

namespace NCheckStandalone.ViewModels
{
    public class MessageUserControlViewModel : BindableBase
    {
        public string Message { get; set; }
    }
}

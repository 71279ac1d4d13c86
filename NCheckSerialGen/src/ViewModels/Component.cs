/*
 * Bindable name/text pair; each setter goes through SetProperty, which notifies bound views only
 * when the value actually changes.
 */
using Prism.Mvvm;

namespace NCheckSerialGen.ViewModels
{
    public class Component : BindableBase
    {
        private string _name;
        private string _tText;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string Text
        {
            get => _tText;
            set => SetProperty(ref _tText, value);
        }
    }
}

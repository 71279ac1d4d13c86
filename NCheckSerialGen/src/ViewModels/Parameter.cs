/*
 * Bindable name/value pair whose setters raise change notification through SetProperty, so edits
 * show up in bound views.
 */
using Prism.Mvvm;

namespace NCheckSerialGen.ViewModels
{
    public class Parameter : BindableBase
    {
        private string _name;
        private string _value;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }
    }
}

/*
 * Holds one bindable comment string; SetProperty notifies bound views only when the value changes.
 */
using Prism.Mvvm;

namespace CyviLin.ViewModels
{
    public class LocationRestrictionByPassMessageUserControlViewModel: BindableBase
    {
        private string _comment;

        public string Comment { get => _comment; set => SetProperty(ref _comment, value); }
    }
}

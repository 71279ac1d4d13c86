/*
 * A bindable key and value pair whose setters raise change notifications through Prism's
 * SetProperty when the value changes.
 */
using Prism.Mvvm;

namespace NCheck.Core.Model
{
    public class KeyValueMapper<T1, T2> : BindableBase
    {
        public T1 Key
        {
            get => key; set => SetProperty(ref key, value);
        }

        private T1 key;
        public T2 Value { get => value; set => SetProperty(ref this.value, value); }
        private T2 value;
    }
}

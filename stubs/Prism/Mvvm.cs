// Stand-in for Prism (Prism.Core / Prism.Wpf / Prism.Unity), which is not served here:
// a small working replacement holding only the members this program calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected virtual bool SetProperty<T>(ref T storage, T value, Action onChanged, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            onChanged?.Invoke();
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>Attached property that sets a view's DataContext to its view model ("Views.X" gives "ViewModels.XViewModel").</summary>
    public static class ViewModelLocator
    {
        public static readonly DependencyProperty AutoWireViewModelProperty = DependencyProperty.RegisterAttached(
            "AutoWireViewModel", typeof(bool?), typeof(ViewModelLocator), new PropertyMetadata(null, OnAutoWireChanged));

        public static bool? GetAutoWireViewModel(DependencyObject obj) => (bool?)obj.GetValue(AutoWireViewModelProperty);

        public static void SetAutoWireViewModel(DependencyObject obj, bool? value) => obj.SetValue(AutoWireViewModelProperty, value);

        private static void OnAutoWireChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool?)e.NewValue == true && d is FrameworkElement element)
                element.DataContext = ViewModelLocationProvider.Create(d.GetType());
        }
    }

    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<Type, Type> _map = new Dictionary<Type, Type>();

        public static Func<Type, object> Factory { get; set; } = t => Activator.CreateInstance(t);

        public static void Register<TView, TViewModel>() => _map[typeof(TView)] = typeof(TViewModel);

        public static object Create(Type viewType)
        {
            if (!_map.TryGetValue(viewType, out var vmType))
            {
                var name = viewType.FullName.Replace(".Views.", ".ViewModels.");
                vmType = viewType.Assembly.GetType(name + "ViewModel") ?? viewType.Assembly.GetType(name + "Model");
            }
            return vmType == null ? null : Factory(vmType);
        }
    }
}

// Stand-in for Prism's regions and navigation (Prism.Regions), which are not served here.
// RequestNavigate resolves the view registered for navigation under that name, puts it in the
// region's host control and calls INavigationAware on the view and its view model.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;

namespace Prism.Regions
{
    public class NavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public object this[string key]
        {
            get
            {
                foreach (var entry in _entries)
                    if (entry.Key == key) return entry.Value;
                return null;
            }
        }

        public int Count => _entries.Count;

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        public bool ContainsKey(string key) => _entries.Exists(e => e.Key == key);

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class NavigationContext
    {
        public NavigationContext(IRegionNavigationService navigationService, Uri uri, NavigationParameters parameters)
        {
            NavigationService = navigationService;
            Uri = uri;
            Parameters = parameters ?? new NavigationParameters();
        }

        public IRegionNavigationService NavigationService { get; }

        public Uri Uri { get; }

        public NavigationParameters Parameters { get; }
    }

    public class NavigationResult
    {
        public NavigationResult(NavigationContext context, bool? result, Exception error = null)
        {
            Context = context;
            Result = result;
            Error = error;
        }

        public NavigationContext Context { get; }

        public bool? Result { get; }

        public Exception Error { get; }
    }

    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);
        bool IsNavigationTarget(NavigationContext navigationContext);
        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public interface IRegionNavigationJournal
    {
        bool CanGoBack { get; }
        void GoBack();
    }

    public interface IRegionNavigationService
    {
        IRegion Region { get; }
        IRegionNavigationJournal Journal { get; }
        void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters);
    }

    public interface IRegion
    {
        string Name { get; }
        object ActiveView { get; }
        IRegionNavigationService NavigationService { get; }
    }

    public interface IRegionCollection : IEnumerable<IRegion>
    {
        IRegion this[string regionName] { get; }
        bool ContainsRegionWithName(string regionName);
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }
        void RequestNavigate(string regionName, string source);
        void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters);
        void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback);
        void RequestNavigate(string regionName, Uri source, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters);
    }

    public class Region : IRegion, IRegionNavigationService, IRegionNavigationJournal
    {
        private readonly Stack<Tuple<Uri, NavigationParameters>> _back = new Stack<Tuple<Uri, NavigationParameters>>();
        private readonly Dictionary<string, object> _views = new Dictionary<string, object>();
        private NavigationContext _current;

        public Region(string name, IContainerProvider container)
        {
            Name = name;
            Container = container;
        }

        public string Name { get; }

        public IContainerProvider Container { get; }

        /// <summary>Shows the active view in the control that a view named through RegionManager.RegionName, when there is one.</summary>
        public Action<object> Show { get; set; }

        public object ActiveView { get; private set; }

        public IRegionNavigationService NavigationService => this;

        IRegion IRegionNavigationService.Region => this;

        public IRegionNavigationJournal Journal => this;

        public bool CanGoBack => _back.Count > 0;

        public void GoBack()
        {
            if (!CanGoBack) return;
            var previous = _back.Pop();
            Navigate(previous.Item1, null, previous.Item2, false);
        }

        public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters)
            => Navigate(target, navigationCallback, navigationParameters, true);

        private void Navigate(Uri target, Action<NavigationResult> callback, NavigationParameters parameters, bool record)
        {
            var context = new NavigationContext(this, target, parameters);
            try
            {
                var name = target.OriginalString;
                if (!_views.TryGetValue(name, out var view) || !IsTarget(view, context))
                {
                    view = Container.Resolve(typeof(object), name);
                    _views[name] = view;
                }
                if (ActiveView != null)
                {
                    Each(ActiveView, a => a.OnNavigatedFrom(context));
                    if (record && _current != null) _back.Push(Tuple.Create(_current.Uri, _current.Parameters));
                }
                ActiveView = view;
                _current = context;
                Show?.Invoke(view);
                Each(view, a => a.OnNavigatedTo(context));
                callback?.Invoke(new NavigationResult(context, true));
            }
            catch (Exception e)
            {
                if (callback == null) throw;
                callback(new NavigationResult(context, false, e));
            }
        }

        private static bool IsTarget(object view, NavigationContext context)
        {
            bool result = true;
            Each(view, a => result &= a.IsNavigationTarget(context));
            return result;
        }

        private static void Each(object view, Action<INavigationAware> action)
        {
            if (view is INavigationAware aware) action(aware);
            if (view is DependencyObject) EachModel(view, action);
        }

        // Apart from Each, so that navigation between plain view models runs where WPF does not.
        private static void EachModel(object view, Action<INavigationAware> action)
        {
            if (view is FrameworkElement element && element.DataContext is INavigationAware model && !ReferenceEquals(model, view)) action(model);
        }
    }

    public class RegionManager : IRegionManager, IRegionCollection
    {
        private static RegionManager _default;
        private readonly Dictionary<string, Region> _regions = new Dictionary<string, Region>();
        private readonly IContainerProvider _container;

        public RegionManager(IContainerProvider container)
        {
            _container = container;
            _default = this;
        }

        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        public static string GetRegionName(DependencyObject obj) => (string)obj.GetValue(RegionNameProperty);

        public static void SetRegionName(DependencyObject obj, string value) => obj.SetValue(RegionNameProperty, value);

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (_default != null && d is ContentControl host && e.NewValue is string name)
                ((Region)_default[name]).Show = view => host.Content = view;
        }

        public IRegionCollection Regions => this;

        public IRegion this[string regionName]
        {
            get
            {
                lock (_regions)
                {
                    if (!_regions.TryGetValue(regionName, out var region))
                        _regions[regionName] = region = new Region(regionName, _container);
                    return region;
                }
            }
        }

        public bool ContainsRegionWithName(string regionName) => _regions.ContainsKey(regionName);

        public IEnumerator<IRegion> GetEnumerator() => _regions.Values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void RequestNavigate(string regionName, string source) => RequestNavigate(regionName, new Uri(source, UriKind.RelativeOrAbsolute), null, null);

        public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters) => RequestNavigate(regionName, new Uri(source, UriKind.RelativeOrAbsolute), null, navigationParameters);

        public void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback) => RequestNavigate(regionName, new Uri(source, UriKind.RelativeOrAbsolute), navigationCallback, null);

        public void RequestNavigate(string regionName, Uri source, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters)
            => this[regionName].NavigationService.RequestNavigate(source, navigationCallback, navigationParameters);
    }
}

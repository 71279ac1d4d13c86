// Stand-in for MaterialDesignThemes' DialogHost (MaterialDesignThemes.Wpf), which is not served here:
// a plain WPF content control that shows a dialog's content over its own content until it is closed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

[assembly: System.Windows.Markup.XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    public delegate void DialogOpenedEventHandler(object sender, DialogOpenedEventArgs eventArgs);

    public delegate void DialogClosingEventHandler(object sender, DialogClosingEventArgs eventArgs);

    public class DialogSession
    {
        private readonly DialogHost _owner;

        internal DialogSession(DialogHost owner) { _owner = owner; }

        public object Content => _owner.DialogContent;

        public bool IsEnded { get; internal set; }

        public void Close() => _owner.InternalClose(null);

        public void Close(object parameter) => _owner.InternalClose(parameter);
    }

    public class DialogOpenedEventArgs : EventArgs
    {
        public DialogOpenedEventArgs(DialogSession session) { Session = session; }

        public DialogSession Session { get; }
    }

    public class DialogClosingEventArgs : EventArgs
    {
        public DialogClosingEventArgs(DialogSession session, object parameter)
        {
            Session = session;
            Parameter = parameter;
        }

        public DialogSession Session { get; }

        public object Parameter { get; }

        public bool IsCancelled { get; private set; }

        public void Cancel() => IsCancelled = true;
    }

    public class DialogHost : ContentControl
    {
        private static readonly List<WeakReference<DialogHost>> LoadedInstances = new List<WeakReference<DialogHost>>();

        public static readonly RoutedCommand OpenDialogCommand = new RoutedCommand();

        public static readonly RoutedCommand CloseDialogCommand = new RoutedCommand();

        public static readonly DependencyProperty IdentifierProperty = DependencyProperty.Register(
            nameof(Identifier), typeof(object), typeof(DialogHost), new PropertyMetadata(null));

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            nameof(IsOpen), typeof(bool), typeof(DialogHost), new PropertyMetadata(false));

        public static readonly DependencyProperty DialogContentProperty = DependencyProperty.Register(
            nameof(DialogContent), typeof(object), typeof(DialogHost), new PropertyMetadata(null));

        private readonly ContentPresenter _dialogPresenter = new ContentPresenter();
        private TaskCompletionSource<object> _completion;
        private DialogSession _session;
        private DialogClosingEventHandler _closingHandler;

        public DialogHost()
        {
            // Found while loaded, as the library keeps its loaded hosts: a closed window's host is forgotten.
            Loaded += (s, e) => { lock (LoadedInstances) LoadedInstances.Add(new WeakReference<DialogHost>(this)); };
            Unloaded += (s, e) => { lock (LoadedInstances) LoadedInstances.RemoveAll(r => !r.TryGetTarget(out var h) || h == this); };
            CommandBindings.Add(new CommandBinding(CloseDialogCommand, (s, e) => InternalClose(e.Parameter)));
            CommandBindings.Add(new CommandBinding(OpenDialogCommand, async (s, e) => await ShowInternal(e.Parameter, null, null)));
        }

        public object Identifier
        {
            get => GetValue(IdentifierProperty);
            set => SetValue(IdentifierProperty, value);
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public object DialogContent
        {
            get => GetValue(DialogContentProperty);
            set => SetValue(DialogContentProperty, value);
        }

        public event DialogOpenedEventHandler DialogOpened;

        public event DialogClosingEventHandler DialogClosing;

        public static Task<object> Show(object content) => Show(content, null, null, null);

        public static Task<object> Show(object content, object dialogIdentifier) => Show(content, dialogIdentifier, null, null);

        public static Task<object> Show(object content, DialogOpenedEventHandler openedEventHandler) => Show(content, null, openedEventHandler, null);

        public static Task<object> Show(object content, DialogClosingEventHandler closingEventHandler) => Show(content, null, null, closingEventHandler);

        public static Task<object> Show(object content, DialogOpenedEventHandler openedEventHandler, DialogClosingEventHandler closingEventHandler) => Show(content, null, openedEventHandler, closingEventHandler);

        public static Task<object> Show(object content, object dialogIdentifier, DialogOpenedEventHandler openedEventHandler) => Show(content, dialogIdentifier, openedEventHandler, null);

        public static Task<object> Show(object content, object dialogIdentifier, DialogClosingEventHandler closingEventHandler) => Show(content, dialogIdentifier, null, closingEventHandler);

        public static Task<object> Show(object content, object dialogIdentifier, DialogOpenedEventHandler openedEventHandler, DialogClosingEventHandler closingEventHandler)
            => Find(dialogIdentifier).ShowInternal(content, openedEventHandler, closingEventHandler);

        public static void Close(object dialogIdentifier) => Close(dialogIdentifier, null);

        public static void Close(object dialogIdentifier, object parameter) => Find(dialogIdentifier).InternalClose(parameter);

        public static bool IsDialogOpen(object dialogIdentifier) => Find(dialogIdentifier).IsOpen;

        private static DialogHost Find(object dialogIdentifier)
        {
            List<DialogHost> hosts;
            lock (LoadedInstances)
                hosts = LoadedInstances.Select(r => r.TryGetTarget(out var h) ? h : null).Where(h => h != null).ToList();
            var matching = hosts.Where(h => dialogIdentifier == null || Equals(h.Identifier, dialogIdentifier)).ToList();
            if (matching.Count == 0) throw new InvalidOperationException("No loaded DialogHost instances.");
            if (matching.Count > 1) throw new InvalidOperationException("Multiple viable DialogHosts. Specify a unique Identifier on each DialogHost.");
            return matching[0];
        }

        private Task<object> ShowInternal(object content, DialogOpenedEventHandler opened, DialogClosingEventHandler closing)
        {
            if (IsOpen) throw new InvalidOperationException("DialogHost is already open.");
            _completion = new TaskCompletionSource<object>();
            _session = new DialogSession(this);
            _closingHandler = closing;
            DialogContent = content;
            _dialogPresenter.Content = content;
            var main = Content;
            var grid = new Grid();
            Content = null;
            grid.Children.Add(new ContentPresenter { Content = main, IsEnabled = false });
            grid.Children.Add(_dialogPresenter);
            Content = grid;
            _mainContent = main;
            IsOpen = true;
            var args = new DialogOpenedEventArgs(_session);
            opened?.Invoke(this, args);
            DialogOpened?.Invoke(this, args);
            return _completion.Task;
        }

        private object _mainContent;

        internal void InternalClose(object parameter)
        {
            if (!IsOpen) return;
            var args = new DialogClosingEventArgs(_session, parameter);
            _closingHandler?.Invoke(this, args);
            DialogClosing?.Invoke(this, args);
            if (args.IsCancelled) return;
            _session.IsEnded = true;
            var grid = Content as Grid;
            grid?.Children.Clear();
            _dialogPresenter.Content = null;
            Content = _mainContent;
            DialogContent = null;
            IsOpen = false;
            _completion.TrySetResult(parameter);
        }
    }
}

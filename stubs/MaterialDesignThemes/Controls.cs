// Stand-in for MaterialDesignThemes' Card, Snackbar and SnackbarMessageQueue (MaterialDesignThemes.Wpf),
// which are not served here: plain WPF controls; the queue shows each message for the time given.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace MaterialDesignThemes.Wpf
{
    public class Card : ContentControl
    {
    }

    public class SnackbarMessageQueue
    {
        private readonly Queue<object> _pending = new Queue<object>();
        private readonly TimeSpan _messageDuration;

        public SnackbarMessageQueue() : this(TimeSpan.FromSeconds(3)) { }

        public SnackbarMessageQueue(TimeSpan messageDuration) { _messageDuration = messageDuration; }

        internal event Action<object> MessageShown;

        internal Snackbar Owner { get; set; }

        public void Enqueue(object content)
        {
            lock (_pending)
            {
                _pending.Enqueue(content);
                if (_pending.Count == 1) ShowNext();
            }
        }

        private void ShowNext()
        {
            var owner = Owner;
            if (owner == null) return;
            object message;
            lock (_pending)
            {
                if (_pending.Count == 0) return;
                message = _pending.Peek();
            }
            owner.Dispatcher.InvokeAsync(() =>
            {
                owner.Message = message;
                owner.IsActive = true;
                MessageShown?.Invoke(message);
                var timer = new DispatcherTimer { Interval = _messageDuration };
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    owner.IsActive = false;
                    lock (_pending) _pending.Dequeue();
                    ShowNext();
                };
                timer.Start();
            });
        }

        internal void Attach(Snackbar snackbar)
        {
            Owner = snackbar;
            ShowNext();
        }
    }

    public class Snackbar : ContentControl
    {
        public static readonly DependencyProperty MessageQueueProperty = DependencyProperty.Register(
            nameof(MessageQueue), typeof(SnackbarMessageQueue), typeof(Snackbar),
            new PropertyMetadata(null, (d, e) => (e.NewValue as SnackbarMessageQueue)?.Attach((Snackbar)d)));

        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            nameof(IsActive), typeof(bool), typeof(Snackbar),
            new PropertyMetadata(false, (d, e) => ((Snackbar)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(
            nameof(Message), typeof(object), typeof(Snackbar),
            new PropertyMetadata(null, (d, e) => ((Snackbar)d).Content = e.NewValue));

        public Snackbar() { Visibility = Visibility.Collapsed; }

        public SnackbarMessageQueue MessageQueue
        {
            get => (SnackbarMessageQueue)GetValue(MessageQueueProperty);
            set => SetValue(MessageQueueProperty, value);
        }

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        public object Message
        {
            get => GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }
    }
}

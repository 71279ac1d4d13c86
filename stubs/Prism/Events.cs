// Stand-in for Prism's event aggregator (Prism.Events), which is not served here.
// Delivers published payloads to subscribers; UIThread always posts through the SynchronizationContext
// captured when the aggregator was made, as Prism does, and calls directly where there is none.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Prism.Events
{
    public enum ThreadOption { PublisherThread, UIThread, BackgroundThread }

    public class SubscriptionToken : IEquatable<SubscriptionToken>, IDisposable
    {
        private readonly Guid _token = Guid.NewGuid();
        private Action<SubscriptionToken> _unsubscribe;

        public SubscriptionToken(Action<SubscriptionToken> unsubscribeAction) { _unsubscribe = unsubscribeAction; }

        public bool Equals(SubscriptionToken other) => other != null && _token == other._token;

        public override bool Equals(object obj) => Equals(obj as SubscriptionToken);

        public override int GetHashCode() => _token.GetHashCode();

        public void Dispose()
        {
            _unsubscribe?.Invoke(this);
            _unsubscribe = null;
        }
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var ev))
                {
                    ev = new TEventType { SynchronizationContext = _context };
                    _events[typeof(TEventType)] = ev;
                }
                return (TEventType)ev;
            }
        }
    }

    public abstract class EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public SynchronizationContext SynchronizationContext { get; set; }

        protected class Subscription
        {
            public SubscriptionToken Token;
            public Delegate Action;
            public Delegate Filter;
            public ThreadOption Option;
        }

        protected SubscriptionToken InternalSubscribe(Delegate action, ThreadOption option, bool keepAlive, Delegate filter)
        {
            var token = new SubscriptionToken(Unsubscribe);
            lock (_subscriptions)
                _subscriptions.Add(new Subscription { Token = token, Action = action, Filter = filter, Option = option });
            return token;
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions) _subscriptions.RemoveAll(s => s.Token.Equals(token));
        }

        protected void InternalUnsubscribe(Delegate action)
        {
            lock (_subscriptions) _subscriptions.RemoveAll(s => s.Action.Equals(action));
        }

        protected bool InternalContains(Delegate action)
        {
            lock (_subscriptions) return _subscriptions.Any(s => s.Action.Equals(action));
        }

        public virtual bool Contains(SubscriptionToken token)
        {
            lock (_subscriptions) return _subscriptions.Any(s => s.Token.Equals(token));
        }

        protected virtual void InternalPublish(params object[] arguments)
        {
            Subscription[] subscriptions;
            lock (_subscriptions) subscriptions = _subscriptions.ToArray();
            foreach (var s in subscriptions)
            {
                var action = s.Action;
                if (s.Filter != null && !(bool)s.Filter.DynamicInvoke(arguments)) continue;
                switch (s.Option)
                {
                    case ThreadOption.BackgroundThread:
                        Task.Run(() => action.DynamicInvoke(arguments));
                        break;
                    case ThreadOption.UIThread when SynchronizationContext != null:
                        SynchronizationContext.Post(o => action.DynamicInvoke(arguments), null);
                        break;
                    default:
                        action.DynamicInvoke(arguments);
                        break;
                }
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action) => Subscribe(action, ThreadOption.PublisherThread, false);

        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption) => Subscribe(action, threadOption, false);

        public SubscriptionToken Subscribe(Action action, bool keepSubscriberReferenceAlive) => Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);

        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption, bool keepSubscriberReferenceAlive) => InternalSubscribe(action, threadOption, keepSubscriberReferenceAlive, null);

        public void Publish() => InternalPublish();

        public void Unsubscribe(Action subscriber) => InternalUnsubscribe(subscriber);

        public bool Contains(Action subscriber) => InternalContains(subscriber);
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action) => Subscribe(action, ThreadOption.PublisherThread, false);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption) => Subscribe(action, threadOption, false);

        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive) => Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive) => Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter) => InternalSubscribe(action, threadOption, keepSubscriberReferenceAlive, filter);

        public void Publish(TPayload payload) => InternalPublish(payload);

        public void Unsubscribe(Action<TPayload> subscriber) => InternalUnsubscribe(subscriber);

        public bool Contains(Action<TPayload> subscriber) => InternalContains(subscriber);
    }
}

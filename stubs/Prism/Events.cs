// Stand-in for Prism 4's Microsoft.Practices.Prism.Events: the event aggregator and the events the program subscribes to and publishes.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace Microsoft.Practices.Prism.Events
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }

    public class SubscriptionToken
    {
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                EventBase existing;
                if (!events.TryGetValue(typeof(TEventType), out existing))
                {
                    existing = new TEventType();
                    events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }

    public abstract class EventBase
    {
    }

    public class CompositePresentationEvent<TPayload> : EventBase
    {
        private readonly List<KeyValuePair<Action<TPayload>, ThreadOption>> subscriptions = new List<KeyValuePair<Action<TPayload>, ThreadOption>>();

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return Subscribe(action, threadOption, false);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            // The action is always held strongly, so keepSubscriberReferenceAlive is ignored;
            // Prism keeps the subscriber by a weak reference when that flag is false.
            lock (subscriptions)
            {
                subscriptions.Add(new KeyValuePair<Action<TPayload>, ThreadOption>(action, threadOption));
            }
            return new SubscriptionToken();
        }

        public virtual void Publish(TPayload payload)
        {
            List<KeyValuePair<Action<TPayload>, ThreadOption>> current;
            lock (subscriptions)
            {
                current = new List<KeyValuePair<Action<TPayload>, ThreadOption>>(subscriptions);
            }
            foreach (var subscription in current)
            {
                // A BackgroundThread subscriber runs at once on the publishing thread here; Prism
                // runs it on the thread pool.
                Dispatcher dispatcher = subscription.Value == ThreadOption.UIThread ? UIDispatcher() : null;
                // Prism 4 queues a UIThread subscriber on the UI dispatcher even when the publisher is
                // already on that thread; without a WPF application it runs at once.
                if (dispatcher != null)
                {
                    dispatcher.BeginInvoke(subscription.Key, payload);
                }
                else
                {
                    subscription.Key(payload);
                }
            }
        }

        /// <summary>
        /// 界面线程的调度器；没有 WPF 应用时为 null
        /// </summary>
        private static Dispatcher UIDispatcher()
        {
            try
            {
                return CurrentApplicationDispatcher();
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static Dispatcher CurrentApplicationDispatcher()
        {
            return Application.Current != null ? Application.Current.Dispatcher : null;
        }
    }
}

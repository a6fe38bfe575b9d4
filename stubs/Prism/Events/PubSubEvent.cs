// Stand-in for Prism (Prism.Core): EventBase, PubSubEvent and PubSubEvent<T>.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace Prism.Events
{
    /// <summary>
    /// Holds the subscriptions of one event. Without keepSubscriberReferenceAlive only a weak
    /// reference to the handler's target is kept, and the subscription ends when it is collected.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public SynchronizationContext SynchronizationContext { get; set; }

        protected SubscriptionToken InternalSubscribe(Delegate action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            if (threadOption == ThreadOption.UIThread && SynchronizationContext == null)
            {
                throw new InvalidOperationException("ThreadOption.UIThread needs the EventAggregator to be created on the UI thread.");
            }
            Subscription subscription = new Subscription(action, threadOption, keepSubscriberReferenceAlive);
            lock (_subscriptions)
            {
                _subscriptions.Add(subscription);
            }
            // The token here only identifies the subscription, because this stub has no
            // Unsubscribe and its token has no Dispose. A subscription ends only when its weakly
            // held target is collected, and a strongly held one never ends. In Prism, disposing
            // the token or passing it to Unsubscribe removes the subscription.
            return subscription.Token;
        }

        /// <summary>
        /// Calls every live subscriber through the invoker: publisher-thread ones synchronously,
        /// UI-thread ones always posted.
        /// </summary>
        protected void InternalPublish(Action<Delegate> invoker)
        {
            List<(ThreadOption, Delegate)> targets = new List<(ThreadOption, Delegate)>();
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s =>
                {
                    Delegate action = s.GetAction();
                    if (action != null)
                    {
                        targets.Add((s.ThreadOption, action));
                    }
                    return action == null;
                });
            }
            foreach ((ThreadOption threadOption, Delegate action) in targets)
            {
                switch (threadOption)
                {
                    case ThreadOption.UIThread:
                        SynchronizationContext.Post(_ => invoker(action), null);
                        break;
                    default:
                        invoker(action);
                        break;
                }
            }
        }

        private sealed class Subscription
        {
            private readonly Delegate _action;
            private readonly WeakReference _target;
            private readonly MethodInfo _method;
            private readonly Type _delegateType;

            public Subscription(Delegate action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
            {
                ThreadOption = threadOption;
                if (keepSubscriberReferenceAlive || action.Target == null)
                {
                    _action = action;
                }
                else
                {
                    _target = new WeakReference(action.Target);
                    _method = action.Method;
                    _delegateType = action.GetType();
                }
            }

            public SubscriptionToken Token { get; } = new SubscriptionToken();

            public ThreadOption ThreadOption { get; }

            public Delegate GetAction()
            {
                if (_action != null)
                {
                    return _action;
                }
                object target = _target.Target;
                return target == null ? null : Delegate.CreateDelegate(_delegateType, target, _method);
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            return InternalSubscribe(action, threadOption, keepSubscriberReferenceAlive);
        }

        public void Publish()
        {
            InternalPublish(action => ((Action)action)());
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, ThreadOption.PublisherThread, false);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            return InternalSubscribe(action, threadOption, keepSubscriberReferenceAlive);
        }

        public void Publish(TPayload payload)
        {
            InternalPublish(action => ((Action<TPayload>)action)(payload));
        }
    }
}

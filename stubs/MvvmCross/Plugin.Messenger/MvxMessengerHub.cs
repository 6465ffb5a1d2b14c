// Stand-in for the MvvmCross 8 Messenger plugin (not served here): subscriptions per message type, weak or
// strong, delivered on the publishing thread or on the UI thread.
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Base;

namespace MvvmCross.Plugin.Messenger
{
    public class MvxMessengerHub : IMvxMessenger
    {
        private sealed class Subscription
        {
            private readonly Delegate _strong;
            private readonly WeakReference<Delegate> _weak;

            public Subscription(Delegate deliveryAction, Action<Delegate, MvxMessage> invoke, MvxReference reference, bool onMainThread)
            {
                if (reference == MvxReference.Strong)
                    _strong = deliveryAction;
                else
                    _weak = new WeakReference<Delegate>(deliveryAction);
                Invoke = invoke;
                OnMainThread = onMainThread;
            }

            /// <summary>Calls the delivery action (typed for its message) with a message.</summary>
            public Action<Delegate, MvxMessage> Invoke { get; }
            public bool OnMainThread { get; }

            public Delegate Action
                => _strong ?? (_weak.TryGetTarget(out var target) ? target : null);
        }

        private readonly object _lock = new object();
        private readonly Dictionary<Type, Dictionary<Guid, Subscription>> _subscriptions = new Dictionary<Type, Dictionary<Guid, Subscription>>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null, bool unusedFlag = false)
            where TMessage : MvxMessage
            => Add(deliveryAction, reference, false);

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null, bool unusedFlag = false)
            where TMessage : MvxMessage
            => Add(deliveryAction, reference, true);

        public void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionToken) where TMessage : MvxMessage
            => Remove(typeof(TMessage), subscriptionToken.Id);

        /// <summary>
        /// Goes by the runtime type of the message, where MvvmCross's generic Publish goes by
        /// TMessage: a derived message passed as its base type reaches only subscribers of the
        /// derived type here.
        /// </summary>
        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
            => Publish((MvxMessage)message);

        public void Publish<TMessage>(TMessage message, bool unusedFlag) where TMessage : MvxMessage
            => Publish((MvxMessage)message);

        public void Publish(MvxMessage message)
        {
            var messageType = message.GetType();
            List<KeyValuePair<Guid, Subscription>> subscriptions;
            lock (_lock)
            {
                if (!_subscriptions.TryGetValue(messageType, out var byId))
                    return;
                subscriptions = byId.ToList();
            }
            foreach (var pair in subscriptions)
            {
                var action = pair.Value.Action;
                if (action == null)
                {
                    // The token of a weak subscription was collected: the subscription ends.
                    Remove(messageType, pair.Key);
                    continue;
                }
                var invoke = pair.Value.Invoke;
                if (pair.Value.OnMainThread)
                    MvxMainThread.Run(() => invoke(action, message));
                else
                    invoke(action, message);
            }
        }

        /// <summary>
        /// The tag is dropped in this stub, while MvvmCross keeps it with the subscription, and no
        /// MvxSubscriberChangeMessage is published when subscriptions are added or removed, as
        /// MvvmCross does.
        /// </summary>
        private MvxSubscriptionToken Add<TMessage>(Action<TMessage> deliveryAction, MvxReference reference, bool onMainThread)
            where TMessage : MvxMessage
        {
            var id = Guid.NewGuid();
            lock (_lock)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var byId))
                    _subscriptions[typeof(TMessage)] = byId = new Dictionary<Guid, Subscription>();
                byId[id] = new Subscription(deliveryAction, (action, message) => ((Action<TMessage>)action)((TMessage)message), reference, onMainThread);
            }
            return new MvxSubscriptionToken(id, () => Remove(typeof(TMessage), id), deliveryAction);
        }

        private void Remove(Type messageType, Guid id)
        {
            lock (_lock)
            {
                if (_subscriptions.TryGetValue(messageType, out var byId))
                    byId.Remove(id);
            }
        }
    }
}

// Stand-in for the MvvmCross 8 Messenger plugin (not served here): the message hub contract and its types.
using System;

namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; private set; }
    }

    /// <summary>Weak: the hub keeps the delivery action only while the subscription token is alive. Strong: the hub keeps it until unsubscribed.</summary>
    public enum MvxReference
    {
        Weak,
        Strong
    }

    /// <summary>Ends its subscription when disposed; for weak subscriptions it also keeps the delivery action alive.</summary>
    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly Action _disposeMe;
        private readonly object[] _dependentObjects;

        public MvxSubscriptionToken(Guid id, Action disposeMe, params object[] dependentObjects)
        {
            Id = id;
            _disposeMe = disposeMe;
            _dependentObjects = dependentObjects;
        }

        public Guid Id { get; private set; }

        public void Dispose() => _disposeMe();
    }

    public interface IMvxMessenger
    {
        /// <summary>Delivers on the publishing thread. The last flag is taken as the callers pass it (false) and changes nothing.</summary>
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null, bool unusedFlag = false)
            where TMessage : MvxMessage;

        /// <summary>Delivers on the UI thread (when a dispatcher is registered), without holding up the publisher.</summary>
        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null, bool unusedFlag = false)
            where TMessage : MvxMessage;

        void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionToken) where TMessage : MvxMessage;

        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
        void Publish(MvxMessage message);
        /// <summary>As Publish(message); the flag is taken as the callers pass it (false) and changes nothing.</summary>
        void Publish<TMessage>(TMessage message, bool unusedFlag) where TMessage : MvxMessage;
    }
}

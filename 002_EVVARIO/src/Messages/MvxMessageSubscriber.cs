/*
 * Pairs an MvvmCross messenger subscription token with a subscribed flag and two strings, all set
 * once in the constructor and read-only afterwards. Disposing the token through Unsubscribe ends
 * the subscription.
 */
using MvvmCross.Plugin.Messenger;

namespace EVVARIO.Messages
{
    internal class MvxMessageSubscriber
    {
        // collegamenteo tra messaggio e subscriptiontoten
        public MvxSubscriptionToken PublishMessageToken { get; private set; }

        public bool Subscribed { get; private set; }

        public string TokenMsg { get; private set; }

        public string Message { get; private set; }

        public MvxMessageSubscriber(MvxSubscriptionToken publishMessageToken, bool subscribed, string tokenMsg, string message)
        {
            PublishMessageToken = publishMessageToken;
            Subscribed = subscribed;
            TokenMsg = tokenMsg;
            Message = message;
        }

        public void Unsubscribe()
        {
            // The null-conditional call skips a null token, so Unsubscribe then does nothing
            // instead of throwing.
            PublishMessageToken?.Dispose();
        }

        public override string ToString()
        {
            return TokenMsg + " subscribed on " + Message + " with SubsToken: ";
        }
    }
}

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

        public MvxMessageSubscriber(MvxSubscriptionToken us, bool tr, string tm, string msg)
        {
            PublishMessageToken = us;
            Subscribed = tr;
            TokenMsg = tm;
            Message = msg;
        }

        public void Unsubscribe()
        {
            PublishMessageToken?.Dispose();
        }

        public override string ToString()
        {
            return TokenMsg + " subscribed on " + Message + " with SubsToken: ";
        }
    }
}

using MvvmCross.Plugin.Messenger;

namespace EVVARIO.Functions
{
    /// <summary>
    /// A translated text for the pages to show.
    /// </summary>
    public sealed class MessageTranslation : MvxMessage
    {
        public string MessageStr { get; private set; }

        public MessageTranslation(object sender, string messageStr) : base(sender)
        {
            MessageStr = messageStr;
        }

        public override string ToString()
        {
            return MessageStr;
        }
    }
}

using MvvmCross.Plugin.Messenger;

namespace EVVARIO.Functions
{
    /// <summary>
    /// Analysis settings were changed; Caller tells by what.
    /// </summary>
    public sealed class MessageSettingsChanged : MvxMessage
    {
        public string Caller { get; private set; }

        public MessageSettingsChanged(object sender, string caller) : base(sender)
        {
            Caller = caller;
        }
    }
}

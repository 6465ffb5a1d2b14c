using MvvmCross.Plugin.Messenger;

namespace EVVARIO.Functions
{
    /// <summary>
    /// The licence level changed.
    /// </summary>
    public sealed class MessageLicenseChanged : MvxMessage
    {
        public MessageLicenseChanged(object sender) : base(sender)
        {
        }
    }
}

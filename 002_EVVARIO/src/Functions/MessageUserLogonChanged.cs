using MvvmCross.Plugin.Messenger;

namespace EVVARIO.Functions
{
    /// <summary>
    /// The user logged in or out.
    /// </summary>
    public sealed class MessageUserLogonChanged : MvxMessage
    {
        public MessageUserLogonChanged(object sender) : base(sender)
        {
        }
    }
}

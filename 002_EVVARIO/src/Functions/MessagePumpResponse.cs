using MvvmCross.Plugin.Messenger;

namespace EVVARIO.Functions
{
    /// <summary>
    /// The pump state after a pump command.
    /// </summary>
    public sealed class MessagePumpResponse : MvxMessage
    {
        public bool PumpOn { get; private set; }

        public MessagePumpResponse(object sender, bool pumpOn) : base(sender)
        {
            PumpOn = pumpOn;
        }
    }
}

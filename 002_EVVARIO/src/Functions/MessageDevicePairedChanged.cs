using EVVARIO.Models;
using MvvmCross.Plugin.Messenger;

namespace EVVARIO.Functions
{
    /// <summary>
    /// The paired analyzer changed; Device is null after unpairing.
    /// </summary>
    public sealed class MessageDevicePairedChanged : MvxMessage
    {
        public Device Device { get; private set; }

        public MessageDevicePairedChanged(object sender, Device device) : base(sender)
        {
            Device = device;
        }
    }
}

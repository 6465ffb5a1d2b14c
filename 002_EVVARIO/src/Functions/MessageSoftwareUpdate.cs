using mitevex.j1grpc.Core;
using MvvmCross.Plugin.Messenger;

namespace EVVARIO.Functions
{
    /// <summary>
    /// State of a J1 software update; the update is the sender.
    /// </summary>
    public sealed class MessageSoftwareUpdate : MvxMessage
    {
        public AnalyzerSoftwareUpdate Update { get; private set; }

        public MessageSoftwareUpdate(AnalyzerSoftwareUpdate update) : base(update)
        {
            Update = update;
        }
    }
}

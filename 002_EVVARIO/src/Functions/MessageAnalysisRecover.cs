using MvvmCross.Plugin.Messenger;

namespace EVVARIO.Functions
{
    /// <summary>
    /// An analysis interrupted before is being recovered.
    /// </summary>
    public sealed class MessageAnalysisRecover : MvxMessage
    {
        public MessageAnalysisRecover(object sender) : base(sender)
        {
        }
    }
}

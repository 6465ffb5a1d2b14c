/*
 * Messenger message that carries either an analyzer data snapshot with an elapsed-seconds count,
 * or only a failure flag, depending on which constructor builds it.
 */
namespace EVVARIO.Functions
{
    public sealed class MessageAutoZeroing : MvvmCross.Plugin.Messenger.MvxMessage
    {
        public AASW08_Lib.Core.Data.Analyzer.DataOutput Snap { get; private set; }
        public long AZelapsedSec { get; internal set; }
        public bool AZFailed {get;set;}

        /// <summary>
        /// AZFailed keeps its default of false here.
        /// </summary>
        public MessageAutoZeroing(object sender, AASW08_Lib.Core.Data.Analyzer.DataOutput snap, long azElapsedSec) : base(sender)
        {
            Snap = snap;
            AZelapsedSec = azElapsedSec;
        }

        /// <summary>
        /// Snap stays null and AZelapsedSec stays zero here.
        /// </summary>
        public MessageAutoZeroing(object sender, bool failed): base(sender)
        {
            AZFailed = failed;
        }
    }
}

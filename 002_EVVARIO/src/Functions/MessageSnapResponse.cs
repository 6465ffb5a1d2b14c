using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using MvvmCross.Plugin.Messenger;

namespace EVVARIO.Functions
{
    /// <summary>
    /// A snapshot of the measures arrived from the analyzer.
    /// </summary>
    public sealed class MessageSnapResponse : MvxMessage
    {
        public DataOutput Snap { get; private set; }

        public bool EndDateExpired { get; private set; }

        public H2PeriodicStats H2Stats { get; private set; }

        /// <summary>
        /// When the next periodic H2 test starts (translated), or empty.
        /// </summary>
        public string NextTest { get; private set; }

        public MessageSnapResponse(object sender, DataOutput snap, bool endDateExpired, H2PeriodicStats h2Stats, string nextTest) : base(sender)
        {
            Snap = snap;
            EndDateExpired = endDateExpired;
            H2Stats = h2Stats;
            NextTest = nextTest;
        }
    }
}

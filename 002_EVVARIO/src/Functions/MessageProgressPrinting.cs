using MvvmCross.Plugin.Messenger;

namespace EVVARIO.Functions
{
    /// <summary>
    /// Progress of a print (0-100) of the current analysis or of a memory of the database.
    /// </summary>
    public sealed class MessageProgressPrinting : MvxMessage
    {
        public int Progress { get; private set; }

        /// <summary>
        /// Database id of the memory (customer) printed, null for the current analysis.
        /// </summary>
        public uint? MemoryDatabaseId { get; private set; }

        public uint? J1InterventoId { get; private set; }

        /// <summary>
        /// Sample printed, null for the average.
        /// </summary>
        public uint? SampleId { get; private set; }

        public MessageProgressPrinting(object sender, int progress, uint? memoryDatabaseId = null, uint? j1InterventoId = null, uint? sampleId = null) : base(sender)
        {
            Progress = progress;
            MemoryDatabaseId = memoryDatabaseId;
            J1InterventoId = j1InterventoId;
            SampleId = sampleId;
        }

        public override string ToString()
        {
            return $"progress {Progress} memDatId {MemoryDatabaseId} interv {J1InterventoId} sample {SampleId}";
        }
    }
}

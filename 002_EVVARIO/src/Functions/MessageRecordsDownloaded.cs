using System.Collections.Generic;
using AASW08_Lib.Core.Data.Analyzer;
using MvvmCross.Plugin.Messenger;

namespace EVVARIO.Functions
{
    /// <summary>
    /// The memories (records) of the analyzer were downloaded, or failed to.
    /// </summary>
    public sealed class MessageRecordsDownloaded : MvxMessage
    {
        /// <summary>
        /// Only the first record was asked for.
        /// </summary>
        public bool Record1 { get; private set; }

        public bool Success { get; private set; }

        public bool RegistryOnly { get; private set; }

        public List<MemorySlotLib> MemorySlots { get; private set; }

        public MessageRecordsDownloaded(object sender, bool record1, bool success, bool registryOnly = false, List<MemorySlotLib> memorySlots = null) : base(sender)
        {
            Record1 = record1;
            Success = success;
            RegistryOnly = registryOnly;
            MemorySlots = memorySlots;
        }
    }
}

/*
 * Immutable MvvmCross messenger message that carries a printing progress value and an optional
 * memory database id, both fixed by the constructor and read through get-only properties.
 */
using MvvmCross.Plugin.Messenger;
using System;

namespace EVVARIO.Functions
{
    public sealed class MessagePrinting : MvxMessage
    {
        private readonly int progress;
        public int Progress => this.progress;


        /// <summary>
        /// Nullable, so a message can report progress without an id; ToString then prints nothing
        /// after "memDatId".
        /// </summary>
        private readonly uint? memoryDatabaseId;
        public uint? MemoryDatabaseId => this.memoryDatabaseId;

        public MessagePrinting(object sender, int progress, uint? memoryDatabaseId) : base(sender)
		{
            this.progress = progress;
            this.memoryDatabaseId = memoryDatabaseId;
		}

        public override string ToString()
        {
            return $"progress {Progress} memDatId {MemoryDatabaseId}";
        }
    }
}

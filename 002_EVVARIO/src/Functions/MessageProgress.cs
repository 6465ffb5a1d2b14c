using MvvmCross.Plugin.Messenger;

namespace EVVARIO.Functions
{
    /// <summary>
    /// What a progress message is about.
    /// </summary>
    public enum e_ProgressType
    {
        Unknown,
        Bootstrap,
        Download,
        Upload,
        Analyzer_Upload_Working,
        Analyzer_Synch_Clients_Queue,
        Analyzer_Working,
        Analyzer_Download_Working,
        DataElements,
        Memories,
        MemoryGraph,
        Query,
        Value,
        Loading,
        Hide,
        Marque,
        BackupArchiveLoad,
        BackupArchiveSave,
        DOWNLOADING_ON,
        DOWNLOADING_OFF,
        PREMOD_RUNNING,
        POSTMOD_RUNNING,
        VALUTO_RUNNING
    }

    /// <summary>
    /// Progress of the session (the bootstrap of the analyzer); progress of memories goes by MessageProgressMemory.
    /// </summary>
    public sealed class MessageProgress : MvxMessage
    {
        /// <summary>
        /// The kinds of progress this message carries.
        /// </summary>
        public static bool IsSupported(e_ProgressType type)
        {
            return type == e_ProgressType.Bootstrap;
        }

        public e_ProgressType Type { get; private set; }

        /// <summary>
        /// 0-100
        /// </summary>
        public int Progress { get; private set; }

        public string Message { get; private set; }

        public string InternalDescription { get; private set; }

        public MessageProgress(object sender, e_ProgressType type, int progress, string message, string internalDescription) : base(sender)
        {
            Type = type;
            Progress = progress;
            Message = message;
            InternalDescription = internalDescription;
        }

        public override string ToString()
        {
            return $"{Type} {Progress}% {Message} ({InternalDescription})";
        }
    }
}

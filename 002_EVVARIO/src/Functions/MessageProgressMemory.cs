/*
 * Reports the progress of memory transfers over the messenger, apart from MessageProgress, whose
 * IsSupported accepts only Bootstrap; it reuses e_ProgressType, and every value is set once by the
 * constructor.
 */
using MvvmCross.Plugin.Messenger;

namespace EVVARIO.Functions
{
    /// <summary>
    /// Progress of the memories (download, upload, import, backup).
    /// </summary>
    public sealed class MessageProgressMemory : MvxMessage
    {
        public e_ProgressType Type { get; private set; }

        /// <summary>
        /// 0-100
        /// </summary>
        public int Progress { get; private set; }

        public string Message { get; private set; }

        public string InternalDescription { get; private set; }

        /// <summary>
        /// Only the type is required: progress defaults to 0 and both texts to null, which ToString
        /// prints as empty text, e.g. "Download 0%  ()".
        /// </summary>
        public MessageProgressMemory(object sender, e_ProgressType type, int progress = 0, string message = null, string internalDescription = null) : base(sender)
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

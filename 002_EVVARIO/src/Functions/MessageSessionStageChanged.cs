/*
 * Announces a session stage change with the stage before and after and the paired device; the
 * constructors set all three once, and ToString shows the transition for the log.
 */
using EVVARIO.Models;
using EVVARIO.Services;
using MvvmCross.Plugin.Messenger;

namespace EVVARIO.Functions
{
    /// <summary>
    /// The session went to another stage; Device is the paired analyzer.
    /// </summary>
    public sealed class MessageSessionStageChanged : MvxMessage
    {
        public e_SessionStage Stage { get; private set; }

        public e_SessionStage PreviousStage { get; private set; }

        public Device Device { get; private set; }

        /// <summary>
        /// With no previous stage given, the new stage fills both, so PreviousStage equals Stage
        /// and ToString shows the same stage on both sides of the arrow.
        /// </summary>
        public MessageSessionStageChanged(object sender, e_SessionStage stage, Device device) : this(sender, stage, device, stage)
        {
        }

        public MessageSessionStageChanged(object sender, e_SessionStage stage, Device device, e_SessionStage previousStage) : base(sender)
        {
            Stage = stage;
            Device = device;
            PreviousStage = previousStage;
        }

        public override string ToString()
        {
            return $"{PreviousStage} -> {Stage}";
        }
    }
}

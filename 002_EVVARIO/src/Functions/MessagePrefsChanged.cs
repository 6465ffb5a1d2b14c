/*
 * Carries the outcome of a preference or analyzer-settings change over the MvvmCross messenger:
 * one e_PrefStatus value and an optional caller text, both fixed at construction and joined by
 * ToString for the log.
 */
using MvvmCross.Plugin.Messenger;

namespace EVVARIO.Functions
{
    /// <summary>
    /// Preferences or analyzer settings have changed (or failed to), Caller tells who or why.
    /// </summary>
    public sealed class MessagePrefsChanged : MvxMessage
    {
        public enum e_PrefStatus
        {
            Saved,
            NotSavedNoMemory,
            Error,
            OnError,
            Completed,
            Ready,
            JustRefresh,
            FuelsLoaded,
            FuelUpdated,
            OperatorsUpdated,
            AlarmsDownloaded,
            AlarmsUpdated,
            ConfigParameterCHanged,
            ConfigParameterCHangedFailed,
            cvConfigChanged
        }

        public e_PrefStatus Status { get; private set; }

        public string Caller { get; private set; }

        /// <summary>
        /// Caller defaults to the empty string, not null, so a message built without it prints as
        /// the status followed by a space, e.g. "Saved ".
        /// </summary>
        public MessagePrefsChanged(object sender, e_PrefStatus status, string caller = "") : base(sender)
        {
            Status = status;
            Caller = caller;
        }

        public override string ToString()
        {
            return $"{Status} {Caller}";
        }
    }
}

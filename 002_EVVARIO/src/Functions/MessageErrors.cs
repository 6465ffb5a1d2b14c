using System;
using EVVARIO.Models;
using MITEVEX.Lang.Core;
using MvvmCross.Plugin.Messenger;

namespace EVVARIO.Functions
{
    /// <summary>
    /// An error (or notice) of a service, for the pages to show; the text is already translated.
    /// </summary>
    public sealed class MessageErrors : MvxMessage
    {
        public enum e_ErrorStage
        {
            SessionService,
            BootstrapFailed,
            BackupFailed,
            FirmwareIncompatible,
            DeviceNotCompatible,
            BluetoothPairedAndroid,
            BluetoothMissingCharacteristic
        }

        public enum e_ErrorLevel
        {
            Info,
            Warning,
            Error
        }

        public e_ErrorStage ErrorStage { get; private set; }

        public e_ErrorLevel ErrorLevel { get; private set; }

        public string ErrorTranslated { get; private set; }

        /// <summary>
        /// The exception behind the error, when there is one.
        /// </summary>
        public Exception Exception { get; private set; }

        public MessageErrors(object sender, e_ErrorStage errorStage, e_ErrorLevel errorLevel, string errorTranslated, Exception exception = null) : base(sender)
        {
            ErrorStage = errorStage;
            ErrorLevel = errorLevel;
            ErrorTranslated = errorTranslated;
            Exception = exception;
        }

        public MessageErrors(object sender, e_ErrorStage errorStage, e_ErrorLevel errorLevel, int errorTextId)
            : this(sender, errorStage, errorLevel, LanguageManager.Instance[errorTextId])
        {
        }

        /// <summary>
        /// The alert for this error: title by level, the translated text, cancelTextId as the button (-1: no accept button unless acceptTextId names one).
        /// </summary>
        public AlertMessage GetAlertMessage(int cancelTextId = 180, int acceptTextId = -1)
        {
            string title;
            switch (ErrorLevel)
            {
                case e_ErrorLevel.Error: title = LanguageManager.Instance[702]; break;
                case e_ErrorLevel.Warning: title = LanguageManager.Instance[2900]; break;
                default: title = LanguageManager.Instance[120]; break;
            }

            return new AlertMessage(title, ErrorTranslated, acceptTextId < 0 ? null : LanguageManager.Instance[acceptTextId],
                LanguageManager.Instance[cancelTextId], error: ErrorLevel == e_ErrorLevel.Error);
        }

        public override string ToString()
        {
            return $"{ErrorStage} {ErrorLevel}: {ErrorTranslated}";
        }
    }
}

/*
 * Describes a dialog whose title, message, optional accept caption, cancel caption and error flag
 * are fixed after construction. The static factories look up their titles and button captions in
 * LanguageManager by numeric index. The three notice factories leave Accept null, so only the
 * cancel caption is set, while YesCancelQuestion fills in both captions.
 */
using MITEVEX.Lang.Core;

namespace EVVARIO.Models
{
    public class AlertMessage
    {
        public static AlertMessage ErrorNotice(string message)
        {
            return new AlertMessage(LanguageManager.Instance[702], message, LanguageManager.Instance[180], error: false);
        }

        public static AlertMessage WarningNotice(string message)
        {
            return new AlertMessage(LanguageManager.Instance[2900], message, LanguageManager.Instance[180], error: false);
        }

        public static AlertMessage InfoNotice(string message)
        {
            return new AlertMessage(LanguageManager.Instance[120], message, LanguageManager.Instance[180], error: false);
        }

        public static AlertMessage YesCancelQuestion(string question)
        {
            return new AlertMessage(LanguageManager.Instance[120], question, LanguageManager.Instance[3226], LanguageManager.Instance[3143], error: false);
        }

        /// <summary>
        /// Starts with empty texts, a null Accept and Error false.
        /// </summary>
        public AlertMessage()
        {
            this.Cancel = this.Message = this.Title = "";
            this.Accept = null;
        }

        public AlertMessage(string title, string message, string accept, string cancel, bool error = false)
        {
            this.Title = title;
            this.Message = message;
            this.Accept = accept;
            this.Cancel = cancel;
            this.Error = error;
        }

        /// <summary>
        /// Passes null for Accept, so a message built here carries only the cancel caption.
        /// </summary>
        public AlertMessage(string title, string message, string cancel, bool error = false)
          : this(title, message, (string) null, cancel, error)
        {
        }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public string Accept { get; private set; }

        public string Cancel { get; private set; }

        public bool Error { get; private set; }
    }
}

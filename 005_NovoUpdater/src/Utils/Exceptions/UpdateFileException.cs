/*
 * Carries localized text, a reason and an optional file name; the base Exception receives no
 * message, so the details live only in these properties.
 */
using System;

namespace NovoUpdater.Utils.Exceptions
{
    public class UpdateFileException : System.Exception
    {
        public string FileName { get; set; }
        public string Reason { get; set; }
        public string LangMessage { get; set; }
        public UpdateFileException(string langMsg, string reason, string? file = null) 
        { 
            LangMessage = langMsg;
            Reason = reason;
            FileName = file;
        }
    }
}

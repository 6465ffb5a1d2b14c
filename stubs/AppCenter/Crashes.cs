// Stand-in for Microsoft.AppCenter.Crashes (not served here): errors are accepted and dropped; no report is
// ever sent, so the report events are never raised and GetErrorAttachments is never called.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static Func<ErrorReport, IEnumerable<ErrorAttachmentLog>> GetErrorAttachments { get; set; }

        public static event EventHandler<SendingErrorReportEventArgs> SendingErrorReport;
        public static event EventHandler<SentErrorReportEventArgs> SentErrorReport;
        public static event EventHandler<FailedToSendErrorReportEventArgs> FailedToSendErrorReport;

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
        }
    }

    /// <summary>
    /// ErrorReport has no members in this stub, unlike App Center's, which carries the details of a
    /// report, such as its id.
    /// </summary>
    public class ErrorReport
    {
    }

    public class ErrorAttachmentLog
    {
        public byte[] Data { get; private set; }
        public string FileName { get; private set; }
        public string ContentType { get; private set; }

        public static ErrorAttachmentLog AttachmentWithBinary(byte[] data, string filename, string contentType)
            => new ErrorAttachmentLog { Data = data, FileName = filename, ContentType = contentType };
    }

    public class SendingErrorReportEventArgs : EventArgs
    {
    }

    public class SentErrorReportEventArgs : EventArgs
    {
    }

    public class FailedToSendErrorReportEventArgs : EventArgs
    {
    }
}

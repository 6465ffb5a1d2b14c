/*
 * Wraps App Center startup, event tracking and error tracking so that a failure inside reporting
 * is logged instead of thrown to the caller. Start registers crash callbacks that only write log
 * lines, then starts App Center with Analytics and Crashes after those callbacks are in place. The
 * TrackError overload that takes a log prefix calls AttachLogs, which zips the last log and
 * attaches its bytes as a zip file. If zipping or reading fails, AttachLogs returns an empty array
 * and the error is still reported without attachments.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace EVVARIO.Functions
{
    public static class AppCenterUtils
    {

        public static void Start(string appSecret)
        {
            // Returning an empty array means reports from earlier crashes never carry attachments;
            // only the report is logged.
            Crashes.GetErrorAttachments = (ErrorReport report) =>
            {
                Logger.W("GetErrorAttachments: " + report, "AppCenterUtils");
                return new ErrorAttachmentLog[0];
            };

            Crashes.SendingErrorReport += (object sender, SendingErrorReportEventArgs e) =>
                Logger.W("SendingErrorReport", "AppCenterUtils");

            Crashes.SentErrorReport += (object sender, SentErrorReportEventArgs e) =>
                Logger.W("SentErrorReport", "AppCenterUtils");

            Crashes.FailedToSendErrorReport += (object sender, FailedToSendErrorReportEventArgs e) =>
                Logger.W("FailedToSendErrorReport", "AppCenterUtils");

            Logger.D("AppCenter official last known crash listener ...", "AppCenterUtils");

            // Analytics and Crashes are the only modules started here, so Start should run once
            // before the tracking methods below are used.
            AppCenter.Start(appSecret,
                typeof(Analytics),
                typeof(Crashes));
        }

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            // Any exception from the SDK is caught and logged, so reporting never breaks the
            // calling code.
            try
            {
                Logger.D("Stats.Event: " + name, "AppCenterUtils");

                Analytics.TrackEvent(name, properties);

            }
            catch (Exception ex)
            {
                Logger.E("Stats.Event ERR: " + name, ex, "AppCenterUtils");
            }
        }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            try
            {
                Logger.D("Stats.Error: " + exception, "AppCenterUtils");

                Crashes.TrackError(exception, properties, attachments);

            }
            catch (Exception ex)
            {
                Logger.E("Stats.Error ERR: " + exception, ex, "AppCenterUtils");
            }
        }

        /// <summary>
        /// The method parameter defaults to the caller's member name, so the log context becomes,
        /// for example, "Class.Method".
        /// </summary>
        public static void TrackError(string @class, string message, Exception ex, string logFileNamePrefix, Dictionary<string, string> props, [CallerMemberName] string method = "")
        {
            try
            {
                Action<string, Exception, string> errLogger = (m, e, c) => { Logger.E(m, e, c); };

                errLogger(message, ex, @class + "." + method);

                var attachments = new ErrorAttachmentLog[0];

                // A null or empty prefix skips zipping entirely, so the error is sent without
                // attachments.
                if (!string.IsNullOrEmpty(logFileNamePrefix))
                    attachments = AttachLogs(logFileNamePrefix);

                // Picks the overload that matches the data present. For example, props null with
                // one attachment goes to TrackError(ex, attachments: attachments).
                if (props == null && attachments.Length == 0)
                    Crashes.TrackError(ex);
                else
                if (props == null)
                    Crashes.TrackError(ex, attachments: attachments);
                else
                if (attachments.Length == 0)
                    Crashes.TrackError(ex, properties: props);
                else
                    Crashes.TrackError(ex, properties: props, attachments: attachments);

                MITEVEX.Utility.Core.Logger.W("Crash Error Logged: ", @class + "." + method);
            }
            catch (Exception ex2)
            {
                MITEVEX.Utility.Core.Logger.E("TrackError on [" + message + "] failed! ", ex2, @class + "." + method);
            }
        }

        public static ErrorAttachmentLog[] AttachLogs(string logFileNamePrefix)
        {
            var attachments = new ErrorAttachmentLog[0];

            try
            {
                using (var zipper = new LogZipper())
                {
                    // A null prefix is passed on as an empty string.
                    var logZipFilePath = zipper.ZipLastLog(false, false, false, logFileNamePrefix ?? "");

                    MITEVEX.Utility.Core.Logger.W("Crash Error ZipFile Attach.Filepath: " + logZipFilePath + " [...]", "AppCenterUtils");

                    // An empty or whitespace path means no zip was produced, so the empty array is
                    // kept.
                    if (!string.IsNullOrWhiteSpace(logZipFilePath))
                    {
                        MITEVEX.Utility.Core.Logger.W("Crash Error ZipFile Attach.Filepath: " + logZipFilePath, "AppCenterUtils");

                        var fileName = Path.GetFileName(logZipFilePath);
                        var contentType = "application/zip";

                        // The whole zip file is read into memory and sent as one binary
                        // attachment.
                        attachments = new[] { ErrorAttachmentLog.AttachmentWithBinary(System.IO.File.ReadAllBytes(logZipFilePath), fileName, contentType) };
                    }
                }
            }
            catch (Exception ex)
            {
                // On any failure the empty array built above is returned, so callers still send
                // the error.
                MITEVEX.Utility.Core.Logger.E("AttachLogs", ex, "AppCenterUtils");
            }

            return attachments;
        }
    }
}

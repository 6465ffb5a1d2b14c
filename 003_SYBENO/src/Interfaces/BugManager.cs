/*
 * Writes app, build and OS details to the log, zips the latest log, and opens a mailto link with
 * the zip path as attachment; ReportBug returns an already completed task that is true only when
 * that link was launched.
 */
using System;
using System.Diagnostics;
using System.IO;
using EVVARIO.Interfaces;
using MITEVEX.Utility.Core;
using EVVARIO.Functions;

namespace SYBENO.Interfaces
{
    public class BugManager : IBugReporterService
    {
        public System.Threading.Tasks.Task<bool> ReportBug(string report)
        {
            try
            {
                // Runs before zipping, so the version and OS lines are already written to the log.
                PrintDeviceInfo();
                using (var logZiper = new LogZipper())
                {


                    var logZipPath = logZiper.ZipLastLog(true, true, true, "BugReport");
                    // The body either breaks or returns, so it runs at most once; an empty path or
                    // missing file falls through to false.
                    while(string.IsNullOrWhiteSpace(logZipPath) == false)
                    {
                        if (File.Exists(logZipPath) == false)
                        {
                            break;
                        }
                        var uri = "mailto:service@vendor.example?subject=Backoffice%20Tool%20Bug%20Report&Attachment='" + logZipPath + "'";
                        Process.Start("explorer.exe", uri);
                        return System.Threading.Tasks.Task.FromResult(true);
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.E("BugManager:ReportBug", ex, "ReportBug failed");
            }
            finally
            {
                // Runs on every path, including the successful return and a caught exception.
                Logger.BugReportStop();
            }
            return System.Threading.Tasks.Task.FromResult(false);
        }
        public void PrintDeviceInfo()
        {
            // Any failure while gathering these details is swallowed, so ReportBug still goes on.
            try
            {
                Logger.F("APP VERSION: {0}; BUILD VERSION: {1}; SVN VERSION: {2}; Protocol VERSION: {3} ", new UtilInfo().GetVersionNumber(), new UtilInfo().GetBuildNumber(), Constants.SVN_NUMBER, Constants.PROTOCOL_NUMBER);
                Logger.F("OS INFORMATION: OS PLATFORM:{0}; OS VERSION: {1}; ",
                                    Environment.OSVersion.Platform, Environment.OSVersion.VersionString);
            }
            catch
            {
            }

        }
    }
}

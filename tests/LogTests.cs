using System;
using System.IO;
using System.Linq;
using MITEVEX.Utility.Core;
using Serilog.Events;
using SYBENO.Interfaces;
using Xunit;

namespace Tests
{
    public class LogTests
    {
        /// <summary>
        /// A bug report (003's BugManager: the log zipper) closes the log files to zip them and resumes the logger; the program logs on after it.
        /// </summary>
        [Fact]
        public void AnEntryLoggedAfterABugReport_ReachesTheLogFile()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "LogTests_" + Guid.NewGuid().ToString("N"))).FullName;
            Logger.Init(new SeriloggerW10("TEST", dir, "test_api.log", "test_ui.log", LogEventLevel.Information, LogEventLevel.Information, ""));
            using (var zipper = new LogZipper())
                Assert.NotNull(zipper.ZipLastLog(true, true, true, "BugReport"));

            Logger.I("after the report");

            Logger.BugReportStart(); // the files closed (and logging paused) for the other tests
            Assert.Contains("after the report", File.ReadAllText(Directory.GetFiles(dir, "test_api*.log").Single()));
            Directory.Delete(dir, true);
        }
    }
}

/*
 * Logs messages to ActivityLog.txt in a Logs folder under the current directory. Each entry is the
 * message, then the ISystemInfo memory usage text if that service resolved from the MvvmCross
 * container, then a newline. Every exception during setup or writing is swallowed.
 */
using SW.ACL;
using MITEVEX.Utility.Core;
using MvvmCross;
using MvvmCross.Exceptions;

using System;
using System.IO;

namespace SYBENO.Interfaces
{
    public class CrossLogger : ILog
    {
        private String LogPath = null;
        private ISystemInfo systemInfo = null;

        public CrossLogger()
        {
            try
            {
                string path = Path.Combine(Directory.GetCurrentDirectory(), "Logs");
				LogPath = Path.Combine(path, "ActivityLog.txt");
				// The folder is never created here: when it is missing, LogPath becomes null and
				// Write does nothing. When it exists, the file is emptied at construction.
				if (Directory.Exists(path)) {
					File.WriteAllBytes(LogPath, new byte[] {});
				} else {
					LogPath = null;
				}
                if (Mvx.IoCProvider.TryResolve(out ISystemInfo info))
                {
                    systemInfo = info;
                }
            }
            catch
            {
            }
        }

        public void Write(Object message)
        {
            try
            {
                if (LogPath != null)
				{
					File.AppendAllText(LogPath,
						(message == null ? null : message.ToString()) + systemInfo?.GetMemoryUsage() + System.Environment.NewLine);
				}
            }
            catch
            {
            }
        }
    }
}

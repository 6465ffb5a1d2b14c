using System;
using System.Threading.Tasks;
using EVVARIO.Interfaces;
using System.Diagnostics;

namespace SYBENO.Interfaces
{
    /// <summary>
    /// Shares a file by starting Windows Explorer with that file selected, returning a completed
    /// task without waiting for Explorer.
    /// </summary>
    public class ShareW10 : IShare
    {
        public Task Share(String filePath, String contentType = null)
        {
            String arguments = "/select,\"" + filePath + "\"";
            Process.Start("explorer.exe", arguments);

            return Task.CompletedTask;
        }
    }
}

/*
 * Messenger message that reports the end of a single record download, carrying the downloaded
 * AnalyzerMeta and whether the download succeeded, both fixed when the message is built.
 */
using AASW08_Lib.Core.Data.Analyzer;
using MvvmCross.Plugin.Messenger;


namespace EVVARIO.Functions
{
    public class MessageRecordSingleDownloaded : MvxMessage
    {
        private readonly AnalyzerMeta _memoryDownloaded;
        public AnalyzerMeta MemoryDownloaded => _memoryDownloaded;
        private readonly bool _success;
        public bool Success => _success;

        public MessageRecordSingleDownloaded(object sender, AnalyzerMeta record, bool succces)
            : base(sender)
        {
            _memoryDownloaded = record;
            _success = succces;
        }
    }
}

namespace mitevex.j1grpc.Core
{
    /// <summary>
    /// Firmware update of a J1: the package is posted to URL_UPLOAD and the analyzer tells its
    /// progress on the status WebSocket (URL_STATUS).
    /// </summary>
    public partial class AnalyzerSoftwareUpdate
    {
        /// <summary>
        /// One JSON message of the status WebSocket: {"type":"step","step":2,"percent":40.5}.
        /// </summary>
        public class WebSocketStatus
        {
            public string type { get; set; }
            public int step { get; set; }
            public double percent { get; set; }
        }
    }
}

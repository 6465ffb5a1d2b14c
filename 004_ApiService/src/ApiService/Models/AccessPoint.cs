/*
 * Holds an access point's Ssid, Pw and signed Rssi in private fields behind plain get/set
 * properties, with no validation or defaults.
 */
#region Using directives


#endregion

namespace ApiService.Models
{
    public class AccessPoint
    {
        #region Private fields

        private string _ssid;
        private string _pw;
        private sbyte _rssi;

        #endregion

        #region Public constructors

        public AccessPoint()
        {
        }

        #endregion

        #region Public properties

        public string Ssid { get => _ssid; set => _ssid = value; }
        public string Pw { get => _pw; set => _pw = value; }
        /// <summary>
        /// Rssi is an sbyte, so it holds values from -128 to 127.
        /// </summary>
        public sbyte Rssi { get => _rssi; set => _rssi = value; }

        #endregion

    }
}

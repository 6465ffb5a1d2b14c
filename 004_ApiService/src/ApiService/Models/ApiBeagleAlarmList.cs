/*
 * Groups a list of ApiBeagleAlarm entries with gateway_mac, gateway_type and gateway_number
 * fields, result and error strings, and an IdToken.
 */
#region Using directives

using System.Collections.Generic;
using System.Text.Json.Serialization;

using Newtonsoft.Json;

#endregion

namespace ApiService.Models
{
    public class ApiBeagleAlarmList
    {
        #region Private fields

        private string _gateway_mac;
        private byte _gateway_type;
        private byte _gateway_number;
        private List<ApiBeagleAlarm> _alarms;
        private string _result;
        private string _error;
        private string _IdToken;

        #endregion

        #region Public properties

        public string gateway_mac { get => _gateway_mac; set => _gateway_mac = value; }
        public byte gateway_type { get => _gateway_type; set => _gateway_type = value; }
        public byte gateway_number { get => _gateway_number; set => _gateway_number = value; }
        /// <summary>
        /// There is no initializer and the constructor is empty, so alarms stays null until
        /// assigned and callers must check before iterating.
        /// </summary>
        public List<ApiBeagleAlarm> alarms { get => _alarms; set => _alarms = value; }
        public string result { get => _result; set => _result = value; }
        public string error { get => _error; set => _error = value; }
        /// <summary>
        /// Ignored by both System.Text.Json and Newtonsoft.Json, so the token is neither written to
        /// nor filled from JSON.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string IdToken { get => _IdToken; set => _IdToken = value; }

        #endregion

        #region Public constructors

        public ApiBeagleAlarmList()
        {
        }

        #endregion
    }
}

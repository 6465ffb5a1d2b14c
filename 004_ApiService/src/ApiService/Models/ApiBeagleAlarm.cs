/*
 * Holds one alarm entry: an id, a uint timestamp with a separate int timezone_offset, and the
 * bytes beagle_status, beagle_alarm, rele_active and rele_status. Each is a private field behind a
 * plain get/set property with no checks.
 */
#region Using directives

using Newtonsoft.Json;

#endregion

namespace ApiService.Models
{
    public class ApiBeagleAlarm
    {
        #region Private fields

        private string _id;
        private uint _timestamp;
        private int _timezone_offset;
        private byte _beagle_status;
        private byte _beagle_alarm;
        private byte _rele_active;
        private byte _rele_status;

        #endregion

        #region Public properties

        public string id { get => _id; set => _id = value; }
        public uint timestamp { get => _timestamp; set => _timestamp = value; }
        /// <summary>
        /// Stored as given; nothing here applies timezone_offset to timestamp.
        /// </summary>
        public int timezone_offset { get => _timezone_offset; set => _timezone_offset = value; }
        public byte beagle_status { get => _beagle_status; set => _beagle_status = value; }
        public byte beagle_alarm { get => _beagle_alarm; set => _beagle_alarm = value; }
        public byte rele_active { get => _rele_active; set => _rele_active = value; }
        public byte rele_status { get => _rele_status; set => _rele_status = value; }

        #endregion
    }
}

/*
 * Models a gateway device record, mapping JSON fields to properties that normalize or default
 * their values. Setting group also sets GroupVolatile, which replaces null or empty with
 * ApiUtility.GetHomeIncompleteName(). The type, number and rights getters replace null with
 * defaults, so the cast accessors DevId, DevNum and Rights never receive null. GMAC and ToString
 * build derived strings from those getters, so they also report defaults in place of nulls.
 */
using ApiService.Utility;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace ApiService.Models
{
    public class ApiGateway
    {
        #region Private properties
        private string _id;
        private e_DevId? _type;
        private byte? _number;
        private string _mac_address;
        private string _group;
        private string _group_volatile;
        private string _subgroup;
        private e_DeviceRight? _rights;
        private string _name;
        private string _timezone;
        private string _result;
        private string _error;
        private string _raw;
        private int _online;
        private bool _galrelia;
        private bool _create_to_imotion;
        private int _number_of_children;
        private int _fota_status;
        private DateTime _fota_requested_at;
        private string _IdToken;
        private int? _state;
        /// <summary>
        /// users and apiusers start as empty lists, so they are non-null unless a caller assigns
        /// null.
        /// </summary>
        private List<string> _users = new List<string>();
        private List<ApiAccount> _apiusers = new List<ApiAccount>();
        #endregion Private properties
        #region Json mapping fields

        public string id { get => _id; set => _id = value; }
        public string mac_address
        {
            get => _mac_address;
            set
            {
                // Non-null values are stored lower-cased with the invariant culture, so "AA:BB"
                // becomes "aa:bb" and addresses given in either case are stored the same; null is
                // stored as is.
                switch (value)
                {
                    case null:
                        _mac_address = value;
                        break;

                    default:
                        _mac_address = value.ToLowerInvariant();
                        break;
                }
            }
        }
        public string name { get => _name; set => _name = value; }
        public string group
        {
            get => _group;
            set
            {
                _group = value;

                // following line also overwrite GroupVolatile if value is NULL
                this.GroupVolatile = value;
            }
        }
        public string subgroup { get => _subgroup; set => _subgroup = value; }
        public e_DevId? type
        {
            // A null stored type reads back as GIW01MR_CHRONO, so anything reading the property, a
            // serializer included, sees that value while the field itself stays null.
            get => _type == null ? e_DevId.GIW01MR_CHRONO : _type;
            set => _type = value;
        }
        public byte? number
        {
            // Same pattern: a null number reads as ApiConstants.API_DEF_DEV_NUMBER.
            get => _number == null ? ApiConstants.API_DEF_DEV_NUMBER : _number;
            set => _number = value;
        }
        public e_DeviceRight? rights
        {
            // A null rights value reads as Admin.
            get => _rights == null ? e_DeviceRight.Admin : _rights;
            set => _rights = value;
        }
        public string timezone { get => _timezone; set => _timezone = value; }
        public string result { get => _result; set => _result = value; }
        public string error { get => _error; set => _error = value; }
        public string raw_data { get => _raw; set => _raw = value; }
        public int online { get => _online; set => _online = value; }
        public bool galrelia { get => _galrelia; set => _galrelia = value; }
        public bool create_to_imotion { get => _create_to_imotion; set => _create_to_imotion = value; }
        public int number_of_children { get => _number_of_children; set => _number_of_children = value; }
        public int fota_status { get => _fota_status; set => _fota_status = value; }
        public DateTime fota_requested_at { get => _fota_requested_at; set => _fota_requested_at = value; }
        [System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string IdToken { get => _IdToken; set => _IdToken = value; }
        /// <summary>
        /// GroupVolatile is set by object initialization, not used to save in database or
        /// to be sent back over Http.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string GroupVolatile
        {
            get => _group_volatile;
            // Runs only when something assigns the property, so if group is never set,
            // GroupVolatile stays null and never gets the fallback name.
            set => _group_volatile = string.IsNullOrEmpty(value) ? ApiUtility.GetHomeIncompleteName() : value;
        }
        #endregion Json mapping fields
        #region Accessor properties

        [System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public e_DevId DevId { get => (e_DevId)this.type; }
        [System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public byte DevNum { get => (byte)this.number; }
        [System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public e_DeviceRight Rights { get => (e_DeviceRight)this.rights; }
        [System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string GMAC { get => ApiUtility.GetGMAC(this.mac_address, this.DevId, this.DevNum); }
        /// <summary>
        /// Concatenates pieces from global::d.a with mac_address, name, group and timezone, using
        /// the global::d.a("", 59586) text whenever one of those is null or empty. type, number and
        /// rights come from their getters, so unset values show their defaults.
        /// </summary>
        public override string ToString()
        {
            string tmp = global::d.a("", 61656);

            tmp += string.IsNullOrEmpty(mac_address) ? global::d.a("", 59586) : mac_address;

            tmp += global::d.a("", 61048) + (string.IsNullOrEmpty(name) ? global::d.a("", 59586) : name);

            tmp += global::d.a("", 57818) + (string.IsNullOrEmpty(group) ? global::d.a("", 59586) : group);

            tmp += global::d.a("", 61019) + type;

            tmp += global::d.a("", 62224) + number;

            tmp += global::d.a("", 62199) + rights;

            tmp += global::d.a("", 62799) + (string.IsNullOrEmpty(timezone) ? global::d.a("", 59586) : timezone);

            // result and error are appended only when non-empty, so a record without them omits
            // both.
            if (!string.IsNullOrEmpty(result))
                tmp += global::d.a("", 63733) + result;

            if (!string.IsNullOrEmpty(error))
                tmp += global::d.a("", 62084) + error;

            return tmp;
        }
        #endregion Accessor properties
        public int? state { get => _state; set => _state = value; }
        public List<string> users { get => this._users; set => this._users = value; }
        /// <summary>
        /// Only Newtonsoft.Json ignores apiusers; System.Text.Json still serializes it, unlike the
        /// properties above that carry both attributes.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public List<ApiAccount> apiusers { get => this._apiusers; set => this._apiusers = value; }
    }
}

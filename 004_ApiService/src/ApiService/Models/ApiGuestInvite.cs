/*
 * Data shapes for guest invites: ApiGuestInvite holds one invite's string and boolean fields plus
 * result and error text, and ApiGuestInviteList wraps a list of them. Both carry an IdToken that
 * the two common JSON serializers skip, so it stays out of serialized payloads.
 */
using System;

namespace ApiService.Models
{
    public class ApiGuestInvite
    {
        public string id { get; set; }
        public string from { get; set; }
        public string email { get; set; }

        /// <summary>
        /// Kept alongside mac_address but marked obsolete; ToString prints only mac_address.
        /// </summary>
        [Obsolete("used only in iMotion cloud")]
        public string mac { get; set; }
        public string mac_address { get; set; }
        public string type { get; set; }
        public string number { get; set; }
        public string name { get; set; }
        public string group { get; set; }
        public string subgroup { get; set; }
        public string timestamp { get; set; }
        public bool accept { get; set; }
        public bool isGalrelia { get; set; }
        public string result { get; set; }
        public string error { get; set; }

        /// <summary>
        /// Ignored by both System.Text.Json and Newtonsoft.Json, so it is neither written to nor
        /// read from JSON.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string IdToken { get; set; }

        /// <summary>
        /// Lists fields as name=value pairs joined by a bare carriage return; null or empty strings
        /// print as &lt;null&gt;, bools as True or False, and mac and IdToken are left out.
        /// </summary>
        public override string ToString()
        {
            return "" + "isGalrelia=" + isGalrelia.ToString() + "\r" +
            "id=" + (string.IsNullOrEmpty(id) ? "<null>" : id) + "\r" +
            "from=" + (string.IsNullOrEmpty(from) ? "<null>" : from) + "\r" +
            "email=" + (string.IsNullOrEmpty(email) ? "<null>" : email) + "\r" +
            "mac_address=" + (string.IsNullOrEmpty(mac_address) ? "<null>" : mac_address) + "\r" +
            "type=" + (string.IsNullOrEmpty(type) ? "<null>" : type) + "\r" +
            "number=" + (string.IsNullOrEmpty(number) ? "<null>" : number) + "\r" +
            "name=" + (string.IsNullOrEmpty(name) ? "<null>" : name) + "\r" +
            "group=" + (string.IsNullOrEmpty(group) ? "<null>" : group) + "\r" +
            "subgroup=" + (string.IsNullOrEmpty(subgroup) ? "<null>" : subgroup) + "\r" +
            "timestamp=" + (string.IsNullOrEmpty(timestamp) ? "<null>" : timestamp) + "\r" +
            "accept=" + accept.ToString() + "\r" +
            "result=" + (string.IsNullOrEmpty(result) ? "<null>" : result) + "\r" +
            "error=" + (string.IsNullOrEmpty(error) ? "<null>" : error);
        }
    }
    public class ApiGuestInviteList
    {
        public System.Collections.Generic.List<ApiGuestInvite> invites { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string IdToken { get; set; }
    }
}

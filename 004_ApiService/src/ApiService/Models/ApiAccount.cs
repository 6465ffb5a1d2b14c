/*
 * Carries a user account's tokens, name, email, company and phone fields, with helpers that treat
 * two fields as bit flags. settings is a base64 string whose decoded bytes SettingsPull always
 * returns as 24 bytes; its first byte holds integration flags, which IntegrationUp and
 * IntegrationDown change by pulling, modifying and calling SettingsPush. acceptances is an int
 * bitmask read and set by the Acceptance methods.
 */
#region Using directives

using System;
using System.Linq;

using ApiService.Utility;

#endregion

namespace ApiService.Models
{
    /// <summary>
    /// User account object
    /// </summary>
    public class ApiAccount
    {
        #region Private fields

        private string _token;
        private string _idToken;
        private string _refreshToken;
        private string _name;
        private string _email;
        private string _password;
        private int _type;
        private string _company_name;
        private string _vat;
        private string _phone;
        private bool _privacy;
        private bool _commercial;
        private int _acceptances;
        private string _ip_address;
        private string _result;
        private string _settings;
        private string _key;
        private string _localid;

        #endregion

        #region Public properties

        [Obsolete]
        public string token { get => _token; set => _token = value; }
        public string idToken { get => _idToken; set => _idToken = value; }
        public string refreshToken { get => _refreshToken; set => _refreshToken = value; }
        public string name { get => _name; set => _name = value; }
        public string email { get => _email; set => _email = value; }
        public string password { get => _password; set => _password = value; }
        public int type { get => _type; set => _type = value; }

        /// <summary>
        /// True only when type equals the ANALYZER member of e_UserType cast to int.
        /// </summary>
        public bool IsAnalyzersAccount()
        {
            return type == (int)e_UserType.ANALYZER;
        }

        public string company_name { get => _company_name; set => _company_name = value; }
        public string vat { get => _vat; set => _vat = value; }
        public string phone { get => _phone; set => _phone = value; }
        [Obsolete]
        public bool privacy { get => _privacy; set => _privacy = value; }
        [Obsolete]
        public bool commercial { get => _commercial; set => _commercial = value; }
        public int acceptances { get => _acceptances; set => _acceptances = value; }
        public string ip_address { get => _ip_address; set => _ip_address = value; }
        public string result { get => _result; set => _result = value; }
        public string settings { get => _settings; set => _settings = value; }
        public string key { get => _key; set => _key = value; }
        public string localid { get => _localid; set => _localid = value; }
        /// <summary>
        /// Backend the account belongs to; kept on this side only.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public e_UserServer Server { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Passes email, password, name and the optional audience to ApiUtility.GenerateAccountKey
        /// and returns its result unchanged.
        /// </summary>
        public string keygen(string audience = "")
        {
            return ApiUtility.GenerateAccountKey(this.email, this.password, this.name, audience);
        }

        public byte[] SettingsPull()
        {
            // Null, empty or whitespace settings yield 24 zero bytes; other text must be valid
            // base64, or Convert.FromBase64String throws FormatException.
            if (!string.IsNullOrWhiteSpace(this.settings))
            {
                byte[] rawsetts = Convert.FromBase64String(this.settings);
                if (rawsetts.Length == 24)
                    return rawsetts;

                // adjust length
                byte[] res = new byte[24];
                Array.Copy(rawsetts, res, Math.Min(rawsetts.Length, res.Length));
                return res;
            }

            return new byte[24];
        }

        /// <summary>
        /// Stores whatever length is passed; SettingsPull fixes the length on the next read.
        /// </summary>
        public void SettingsPush(byte[] sets)
        {
            this.settings = Convert.ToBase64String(sets);
        }

        public bool IntegrationIsActive(e_UserIntegrations? integrationOrNullForAny = null)
        {
            byte[] raw = this.SettingsPull();

            // With a flag given, every bit of it must be set: raw[0] = 0x05 with flag 0x04 gives
            // 0x04 == 0x04, true, but with flag 0x06 gives 0x04 != 0x06, false. With null, any
            // nonzero first byte counts.
            if (integrationOrNullForAny != null)
                return (raw[0] & (byte)integrationOrNullForAny) == (byte)integrationOrNullForAny;

            return raw[0] != 0;
        }

        public void IntegrationUp(e_UserIntegrations integration)
        {
            // Each change re-encodes settings at 24 bytes, so settings of another length are
            // padded or trimmed as a side effect.
            byte[] setts = this.SettingsPull();
            setts[0] |= (byte)(integration);
            this.SettingsPush(setts);
        }

        public void IntegrationDown(e_UserIntegrations integration)
        {
            byte[] setts = this.SettingsPull();
            // Clears only this integration's bits, leaving the other bits of byte 0 and bytes 1 to
            // 23 as read.
            setts[0] &= (byte)~(byte)(integration);
            this.SettingsPush(setts);
        }

        public bool AcceptanceIsActive(e_Acceptance acceptance)
        {
            // As with IntegrationIsActive given a flag, all bits of the acceptance value must be
            // present.
            return (this.acceptances & (int)acceptance) == (int)acceptance;
        }

        public void AcceptanceUp(e_Acceptance acceptance)
        {
            this.acceptances |= (int)acceptance;
        }

        #endregion
    }
}

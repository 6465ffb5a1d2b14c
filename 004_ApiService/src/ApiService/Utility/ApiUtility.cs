using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using ApiService.Models;

namespace ApiService.Utility
{
    /// <summary>
    /// Helpers called by the account, gateway and device code (the shipped class was missing;
    /// written from its callers).
    /// </summary>
    public static class ApiUtility
    {
        /// <summary>
        /// Account key sent with a new account: SHA-256 (hex) of email, password, name and audience.
        /// </summary>
        public static string GenerateAccountKey(string email, string password, string name, string audience)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(email + "|" + password + "|" + name + "|" + audience));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }

        /// <summary>
        /// Text id of an exception type for the AASW18/AASW19 projects; their texts share the ids of the types.
        /// </summary>
        public static int ApiExceptionMessageToAASW18(e_ApiExceptionType type)
        {
            return (int)type;
        }

        /// <summary>
        /// Appends one "name=value" pair to the query of the builder and returns the builder.
        /// </summary>
        public static UriBuilder BuildQuery(this UriBuilder builder, string nameValue)
        {
            string query = builder.Query.TrimStart('?');
            builder.Query = string.IsNullOrEmpty(query) ? nameValue : query + "&" + nameValue;
            return builder;
        }

        /// <summary>
        /// Id of one device behind a gateway: MAC address, device type and device number.
        /// </summary>
        public static string GetGMAC(string macAddress, e_DevId devId, byte devNum)
        {
            return macAddress + "-" + ((byte)devId).ToString() + "-" + devNum.ToString();
        }

        /// <summary>
        /// Group name of a gateway that has none.
        /// </summary>
        public static string GetHomeIncompleteName()
        {
            return "Home";
        }

        // Switch Status: bit 0 relay on, bit 1 schedule, bit 2 impulsive mode.
        public static ushort FactorySwitchStatusToOn(ushort status) { return (ushort)(status | 0x01); }
        public static ushort FactorySwitchStatusToOff(ushort status) { return (ushort)(status & ~0x01); }
        public static ushort FactorySwitchScheduleToOn(ushort status) { return (ushort)(status | 0x02); }
        public static ushort FactorySwitchScheduleToOff(ushort status) { return (ushort)(status & ~0x02); }
        public static ushort FactorySwitchImpulseToOn(ushort status) { return (ushort)(status | 0x04); }
        public static ushort FactorySwitchImpulseToOff(ushort status) { return (ushort)(status & ~0x04); }

        /// <summary>
        /// Public IP of this machine from ApiConstants.API_PUBLIC_IP; the service answers the address
        /// only, so publicCountry stays null.
        /// </summary>
        public static async Task<(string publicIp, string publicCountry)> GeneratePublicIp()
        {
            ApiPublicIP ip = await Manager.Instance.GetPublicIp();
            return (ip?.ip, null);
        }
    }
}

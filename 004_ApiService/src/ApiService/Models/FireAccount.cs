/*
 * Holds login input and the tokens that come back as plain mutable properties, with no logic of
 * its own; every value is a string except error, which is a FireError.
 */
using ApiService.Utility;

namespace ApiService.Models
{
    public class FireAccount
    {
        public string email { get; set; }
        public string password { get; set; }
        /// <summary>
        /// Flag, count and duration values such as this and expiresIn are kept as raw strings, so
        /// callers must parse them themselves.
        /// </summary>
        public string returnSecureToken { get; set; }
        public string kind { get; set; }
        public string localId { get; set; }
        public string displayName { get; set; }
        public string idToken { get; set; }
        public string registered { get; set; }
        public string refreshToken { get; set; }
        public string expiresIn { get; set; }
        public string requestType { get; set; }
        public FireError error { get; set; }
    }
}

/*
 * Creates, deletes and inspects per-device accounts on a RabbitMQ broker through its management
 * HTTP API, and mirrors account creation to a second "shadow" broker for one customer. Public
 * methods build relative resource paths and pass them to private PUT, GET and DELETE helpers. Each
 * helper opens a fresh HttpClient carrying Basic credentials for either the main or the shadow
 * broker. The device password comes from the static CreateAccount, which derives it from the
 * customer and MAC, so both brokers receive the same value. Enabled flags set at construction
 * decide whether create and delete contact the main broker at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using ApiService.Customers;
using ApiService.Models;
using Microsoft.Extensions.Logging;
using MITEVEX.Utility.Core;

namespace ApiService
{

    public class RabbitAPIService
    {
        private ILogger _logger;
        /// <summary>
        /// Credentials and base URI of the main broker; _enabled gates CreateAccountAsync and
        /// DeleteAccountAsync only, not the read methods.
        /// </summary>
        private string _user;
        private string _password;
        private string _uri;
        private bool _enabled;
        /// <summary>
        /// The same settings for the shadow broker, which only CreateAccountAsync uses.
        /// </summary>
        private string _userShadow;
        private string _passwordShadow;
        private string _uriShadow;
        private bool _enabledShadow;
        public RabbitAPIService(ILogger logger, string user, string password, string uri, bool enabled, string userShadow, string passwordShadow, string uriShadow, bool enabledShadow)
        {
            _logger = logger;
            _user = user;
            _password = password;
            _uri = uri;
            _enabled = enabled;

            _userShadow = userShadow;
            _passwordShadow = passwordShadow;
            _uriShadow = uriShadow;
            _enabledShadow = enabledShadow;

            // Neither log line includes a password; the second line repeats the prefix but shows
            // the shadow settings.
            _logger?.LogInformation($"RabbitAPIService inited\n\tUser: {_user}\n\tURI: {_uri}\n\tEnabled:{_enabled}");
            _logger?.LogInformation($"RabbitAPIService inited\n\tUser: {_userShadow}\n\tURI: {_uriShadow}\n\tEnabled:{_enabledShadow}");
        }

        public async Task<bool> CreateAccountAsync(string customer, string mac)
        {
            // When disabled, success is reported without any HTTP call.
            if (!_enabled)
                return true;

            // CreateAccount computes the password itself, so the same customer and MAC always
            // produce the same password for this call and the shadow calls.
            var encryptedPassword = CreateAccount(customer, mac);
            var resultPut = await HttpPutAsync($"users/{mac}", new { password = encryptedPassword, tags = "administrator" }, true);
            // Grants full configure, write and read patterns on the buri virtual host. This runs
            // even when the user PUT failed, and either result can be false.
            var resultPermissions = await HttpPutAsync($"permissions/buri/{mac}", new { configure = ".*", write = ".*", read = ".*" }, true);

            // The shadow copy is made only for Galrelia and only when the shadow broker is
            // enabled; its outcome is logged but never affects the return value.
            if (customer == CustomersConstants.Galrelia && _enabledShadow)
            {
                try
                {
                    _logger?.LogInformation("Creating account `{Mac}` using shadow Rabbit", mac);
                    var shadowResultPut = await HttpShadowPutAsync($"users/{mac}", new { password = encryptedPassword, tags = "administrator" }, true);
                    var shadowResultPermissions = await HttpShadowPutAsync($"permissions/buri/{mac}", new { configure = ".*", write = ".*", read = ".*" }, true);

                    _logger?.LogInformation("Creating account `{Mac}` using shadow Rabbit PUT: {Put}, permissions: {Permissions}", mac, shadowResultPut, shadowResultPermissions);
                }
                catch (Exception e)
                {
                    _logger?.LogError(e, "Error while creating account `{Mac}`inside rabbite", mac);
                }
            }

            // The non-short-circuit & gives true only when both main PUTs succeeded. Exceptions
            // from the main PUTs are not caught here and propagate.
            return resultPut & resultPermissions;
        }

        public async Task<bool> DeleteAccountAsync(string mac)
        {
            if (!_enabled)
                return true;
            // Deletes only on the main broker; a shadow account is left untouched.
            return await HttpDeleteAsync($"users/{mac}");
        }

        public async Task<string> LoadAccountAsync(string mac)
        {
            // HttpGetAsync returns the body even on an error status, so callers may receive the
            // broker's error JSON instead of a user record.
            return await HttpGetAsync($"users/{mac}");
        }

        public async Task<string> LoadAccountPermissionAsync(string mac)
        {
            return await HttpGetAsync($"permissions/buri/{mac}");
        }

        public async Task<string> DeviceStatus(string mac)
        {
            // The connection name is formed as device_, then the MAC, then -S, and that exact name
            // is looked up.
            return await HttpGetAsync($"connections/device_{mac}-S");
        }

        public async Task<Dictionary<string, bool>> DevicesStatuses()
        {
            var result = new Dictionary<string, bool>();
            try
            {
                // If deserialization yields null, the foreach throws and the catch returns
                // whatever was collected, which is an empty dictionary here.
                var lst = Utility.DeserializeObject<List<RabbitConsumer>>(await HttpGetAsync($"connections"));
                foreach (var info in lst)
                {
                    // Connections without a user are skipped. When one user has several
                    // connections, the last one read decides the entry's value.
                    if (!String.IsNullOrEmpty(info.channel_details?.user))
                        result[info.channel_details.user] = info.active;
                }
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "");
            }
            return result;
        }

        public async Task<List<RabbitUser>> LoadAllUsersAsync()
        {
            try
            {
                var users = Utility.DeserializeObject<List<RabbitUser>>(await HttpGetAsync("users"));
                return users;
            }
            catch (Exception ex)
            {
                // Any failure is logged and turned into null, so callers must check for null
                // instead of an empty list.
                _logger?.LogError(ex, "");
            }
            return null;
        }

        #region Private API Methods
        private async Task<bool> HttpPutAsync(string request, object data, bool debug = true)
        {
            using var client = CreateHttpClient();
            // The body is read before the status check so the broker's reply can be logged even on
            // failure. A non-success status gives false, while network exceptions propagate.
            var content = new StringContent(Utility.SerializeObject(data, false));
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            var response = await client.PutAsync(request, content);
            var responseString = await response.Content.ReadAsStringAsync();

            if (debug)
            {
                _logger?.LogDebug("PUT `{Request}` response: {Response}", request, responseString);
            }

            if (!response.IsSuccessStatusCode)
            {
                _logger?.LogError("Error in PUT: {Request}", request);
                return false;
            }

            return true;
        }

        private async Task<bool> HttpShadowPutAsync(string request, object data, bool debug = true)
        {
            using var client = CreateShadowHttpClient();
            var content = new StringContent(Utility.SerializeObject(data, false));
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            var response = await client.PutAsync(request, content);
            var responseString = await response.Content.ReadAsStringAsync();

            if (debug)
            {
                _logger?.LogDebug("Shadow PUT `{Request}` response: {Response}", request, responseString);
            }

            if (!response.IsSuccessStatusCode)
            {
                _logger?.LogError("Error in shadow PUT: {Request}", request);
                return false;
            }

            return true;
        }

        private async Task<string> HttpGetAsync(string request, bool debug = true)
        {
            using var client = CreateHttpClient();
            // No status-based return here: the body is returned whatever the status code.
            var response = await client.GetAsync(request);
            var responseString = await response.Content.ReadAsStringAsync();

            if (debug)
            {
                _logger?.LogDebug($"Http Get `{request}`, response: {responseString}");
            }

            if (!response.IsSuccessStatusCode)
            {
                _logger?.LogError($"Error in POST: {response.StatusCode} {request}");
            }

            return responseString;
        }

        private async Task<bool> HttpDeleteAsync(string request, bool debug = true)
        {
            using var client = CreateHttpClient();
            var response = await client.DeleteAsync(request);

            if (debug)
            {
                _logger?.LogDebug($"Http Delete `{request}`");
            }

            if (!response.IsSuccessStatusCode)
            {
                _logger?.LogError($"Error in POST: {response.StatusCode} {request}");
                return false;
            }

            return true;
        }

        private HttpClient CreateHttpClient()
        {
            var client = new HttpClient();

            client.BaseAddress = new Uri(_uri);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // Basic auth is Base64 of user:password; for example, guest:guest becomes
            // Z3Vlc3Q6Z3Vlc3Q=. Non-ASCII characters turn into question marks under ASCII
            // encoding.
            var byteArray = Encoding.ASCII.GetBytes($"{_user}:{_password}");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
            return client;
        }

        private HttpClient CreateShadowHttpClient()
        {
            var client = new HttpClient();

            client.BaseAddress = new Uri(_uriShadow);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            var byteArray = Encoding.ASCII.GetBytes($"{_userShadow}:{_passwordShadow}");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
            return client;
        }
        #endregion


        #region Helper static methods

        /// <summary>
        /// Derives a 32-character lowercase hex password by encrypting one AES block built from the
        /// MAC. With CBC, a zero IV and a single block, the output depends only on the key and the
        /// MAC.
        /// </summary>
        public static string CreateAccount(string customer, string mac)
        {
            mac = mac.ToLowerInvariant();
            var rj = new AesManaged { Mode = CipherMode.CBC };
            // The key is chosen by customer; the two checks are independent ifs and at most one
            // can match.
            if (customer == CustomersConstants.Galrelia)
            {
                rj.Key = Encoding.UTF8.GetBytes("<ACCOUNT_KEY_PLACEHOLDER_1>");
            }

            if (customer == CustomersConstants.Jalnetro)
            {
                rj.Key = Encoding.UTF8.GetBytes("<ACCOUNT_KEY_PLACEHOLDER_2>");
            }


            rj.Padding = PaddingMode.None;
            rj.IV = new byte[16];

            var encryptor = rj.CreateEncryptor();
            // The MAC is appended to its own first four characters' worth: aabbccddeeff becomes
            // aabbccddeeffaabb, 16 bytes. The MAC needs at least 12 characters to fill the block,
            // and only the first 16 bytes are encrypted.
            var data = (mac + mac.Remove(4)).ToCharArray().Select(c=>(byte)c).ToArray();
            data.Stringify();
            var cipherText = new byte[16];
            encryptor.TransformBlock(data, 0, 16, cipherText, 0);
            cipherText.Stringify();

            var result = "";
            for (int i = 0; i < cipherText.Length; i++)
            {
                // Each byte becomes two hex digits, so the 16 cipher bytes give 32 characters.
                result += cipherText[i].ToString("x2");
            }

            return result;
        }

        #endregion


        /// <summary>
        /// Shows only the main broker's user and URI, never the password.
        /// </summary>
        public override string ToString()
        {
            return $"{_user} @ {_uri}";
        }
    }
}

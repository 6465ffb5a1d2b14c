using ApiService.Models;
using ApiService.Utility;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.IO;

namespace ApiService
{
    public partial class Manager
    {
        private async Task<ApiAccount> CreateAccountAsync(string customerName, bool galrelia, ApiAccount account, string key)
        {
            // Sets the key on the caller's account object itself before it is posted, so the
            // caller sees the change.
            account.key = key;

            string root = galrelia ? ApiConstants.API_ROOT_GALRELIA : ApiConstants.API_ROOT;
            // Assigning Path replaces any path on the root, so the create route is resolved
            // against the host alone.
            var builder = new UriBuilder(root) { Path = ApiConstants.API_USER_CREATE(ApiConstants.API_V1, customerName) };
            string url = builder.ToString();

            //Do request:
            return await _provider.PostAsync<ApiAccount>(url, account, "", true, false);
        }
        private async Task<ApiAccount> LoginAsync(string customerName, bool galrelia, bool ana, ApiAccount account)
        {
            UriBuilder builder = new UriBuilder(galrelia ? ApiConstants.API_ROOT_GALRELIA : ApiConstants.API_ROOT);

            // Only the thermostat login path takes customerName. The ana login path ignores it.
            if (ana)
            {
                builder.Path = ApiConstants.API_USER_LOGIN_ANA(ApiConstants.API_V1);
            }       
            else
            {
                builder.Path = ApiConstants.API_USER_LOGIN_THERMO(ApiConstants.API_V1, customerName);
            }

            //Get URL:
            string url = builder.ToString();

            // Request server:
            return await _provider.PostAsync<ApiAccount>(url, account, "", true, false);
        }

        /*
         *  Load account information for @{email/deviceId} back from server.
         *  @{ana} indicates this request has been made from ANA
         *  dashboard.
         */
        private async Task<ApiAccount> LoadAccountAsync(bool galrelia, bool ana, string email, string deviceId)
        {
            // Selects between the two cloud API roots, galrelia picks the alternate one. The id sent
            // with the request follows the same flag: deviceId for galrelia, email otherwise, so the
            // other argument is ignored.
            string root = galrelia ? ApiConstants.API_ROOT_GALRELIA : ApiConstants.API_ROOT;
            string id = galrelia ? deviceId : email;
            #region Call API:
            var builder = new UriBuilder(root);
            // The ana flag only matters on the galrelia root. On the default root the thermostat
            // load path is always used, even when ana is true.
            if (galrelia)
            {
                if (ana)
                {
                    builder.Path = ApiConstants.API_USER_LOAD_ANA(ApiConstants.API_V1);
                }
                else
                {
                    builder.Path = ApiConstants.API_USER_LOAD_THERMO(ApiConstants.API_V1);
                }
            }
            else
            {
                builder.Path = ApiConstants.API_USER_LOAD_THERMO(ApiConstants.API_V1);
            }

            var url = builder.ToString();

            return await _provider.GetAsync<ApiAccount>(url, id, true, false);
            #endregion
        }

    }
}

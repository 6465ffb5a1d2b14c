using System.Threading.Tasks;
using ApiService.Models;
using ApiService.Utility;

namespace ApiService
{
    /// <summary>
    /// The account calls of the analyzer program (EVVARIO/SYBENO), under the names it calls them by.
    /// Manager.GalreliaV2.cs holds the same V2 calls under their Galrelia names, over helpers that were not
    /// shipped and next to IoT calls that need the IoT models; here they go to the bodies that exist.
    /// </summary>
    public partial class Manager
    {
        /// <summary>
        /// Sets the project of every later request.
        /// </summary>
        public static void Init(e_AppProjectId projectId)
        {
            Instance.Init(projectId.ToString());
        }

        public Task<ApiAccount> CreateAccountAsyncV2(string customer, ApiAccount account, string key)
        {
            return AccountCreateAsync(account, key, customer);
        }

        public Task<ApiAccount> LoginAnalyzersAsyncV2(ApiAccount account)
        {
            return AccountLoginV1ShoulderAsync(account, true, null);
        }

        public Task<ApiAccount> LoadAccountAsyncV2(bool analyzers, string idToken, string refreshToken)
        {
            // The id token is renewed with the refresh token when it is not valid.
            return AccountLoadV1ShoulderAsync(null, analyzers, false, refreshToken, idToken);
        }

        public Task<ApiAccount> EditAccountAsyncV2(ApiAccount account, string idToken, string refreshToken)
        {
            return AccountEditV2ShoulderAsync(account, refreshToken, idToken);
        }

        public Task<ApiAccount> RecoverPasswordAsyncV2(string customer, ApiAccount account)
        {
            return AccountRecoveryV2ShoulderAsync(account, customer);
        }

        /// <summary>
        /// result is ApiConstants.DELETE_OK when the account is gone; idToken carries the token used.
        /// </summary>
        public Task<ApiAccount> DeleteAccountAsyncV2(string customer, string idToken, string refreshToken)
        {
            return UserDeleteAsync(idToken, refreshToken, true);
        }

        public Task<string> RefreshTokenAsyncV2(string refreshToken, string expiredTokenId)
        {
            return FromRefreshToken_ExchangeForIdTokenWithClaims_V2_Async(refreshToken, expiredTokenId);
        }

        /// <summary>
        /// Guest invite post of GuestInviteCreateAsync (Manager.AccountFlows.cs); the same body as
        /// PostGuestRequestAsync in Manager.GuestRequests.cs, which stays out of the build.
        /// </summary>
        private async Task<ApiGuestInvite> PostGuestInviteAsync(bool useGalrelia, ApiGuestInvite invite, string token, string galreliaToken)
        {
            string root = useGalrelia ? ApiConstants.API_ROOT_GALRELIA : ApiConstants.API_ROOT;
            string authToken = useGalrelia ? galreliaToken : token;
            string url = new System.UriBuilder(root) { Path = ApiConstants.API_GUEST_REQUEST(ApiConstants.API_V1) }.ToString();
            return await _provider.PostAsync<ApiGuestInvite>(url, invite, authToken, true, false);
        }
    }
}

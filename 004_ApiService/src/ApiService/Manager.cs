using System.Threading.Tasks;
using ApiService.Models;
using ApiService.Services;
using ApiService.Utility;

namespace ApiService
{
    public partial class Manager
    {
        private static Manager hh;

        IRequestProvider hi;
        string hj;
        /// <summary>
        /// ProjectId starts as the constructor's value. URLs that embed it are built from that
        /// value until Init replaces it.
        /// </summary>
        private Manager()
        {
            ProjectId = "";
            hi = new RequestProvider();
        }

        /// <summary>
        /// Lazily created on first access. Every caller shares the same provider and ProjectId, so
        /// Init affects all later requests.
        /// </summary>
        public static Manager Instance
        {
            get
            {
                if (hh == null)
                {
                    hh = new Manager();
                }
                return hh;
            }
        }

        /// <summary>
        /// May be called again; the new id applies only to URLs built after the call.
        /// </summary>
        public void Init(string projectId)
        {
            ProjectId = projectId;
        }

        public string ProjectId
        {
            get => hj;
            private set => hj = value;
        }

        public IRequestProvider Provider => hi;

        #region API IOT
        #region Account
        #region Create
        public Task<ApiAccount> CreateMelnonexAccountAsyncV1(ApiAccount account, string key)
        {
            // Query arguments come in name, value pairs, here the KEY name followed by the key.
            string url = this.hi.AppendOptionalQuery(ApiConstants.CreateAccountUrl(),
                ApiConstants.KEY, key);
            return this.hi.PostAsync<ApiAccount>(url, account);
        }

        public Task<ApiAccount> CreateGalreliaAccountAsyncV1(string customer, ApiAccount account, string key)
        {
            string url = this.hi.AppendOptionalQuery(ApiConstants.CreateGalreliaAccountUrl(customer, ProjectId),
                ApiConstants.KEY, key);
            return this.hi.PostAsync<ApiAccount>(url, account);
        }
        #endregion

        #region Login
        public Task<ApiAccount> LoginMelnonexIotAsyncV1(ApiAccount account)
        {
            string url = hi.AppendOptionalQuery(ApiConstants.GetMelnonexLoginUrl(ProjectId));

            // Only this login sends the Melnonex client key and secret; the other logins rely on
            // the provider's defaults.
            return hi.PostAsync<ApiAccount>(url, account,
                clientKey: ApiConstants.MELNONEX_CLIENT_KEY, clientSecret: ApiConstants.MELNONEX_SECRET_KEY);
        }

        public Task<ApiAccount> LoginMelnonexAnalyzersAsyncV1(ApiAccount account)
        {
            string url = hi.AppendOptionalQuery(ApiConstants.GetMelnonexAnalyzersLoginUrl(ProjectId));

            return hi.PostAsync<ApiAccount>(url, account);
        }

        public Task<ApiAccount> LoginGalreliaIotAsyncV1(string customer, ApiAccount account)
        {
            string url = hi.AppendOptionalQuery(ApiConstants.GetGalreliaLoginUrl(customer));

            return hi.PostAsync<ApiAccount>(url, account);
        }

        public Task<ApiAccount> LoginGalreliaAnalyzersAsyncV1(ApiAccount account)
        {
            string url = hi.AppendOptionalQuery(ApiConstants.GetGalreliaAnalyzersLoginUrl());

            return hi.PostAsync<ApiAccount>(url, account);
        }
        #endregion

        #region Load
        /// <summary>
        /// GET request, so the account is identified only by the iToken in the query.
        /// </summary>
        public Task<ApiAccount> LoadMelnonexAccountAsyncV1(string iToken)
        {
            string url = hi.AppendOptionalQuery(ApiConstants.GetMelnonexLoadUrl(ProjectId),
                ApiConstants.I_TOKEN, iToken);

            return hi.GetAsync<ApiAccount>(url);
        }

        public Task<ApiAccount> LoadGalreliaAccountAsyncV1(bool analyzers, string idToken, string refreshToken)
        {
            // Galrelia requests authenticate with an idToken plus refreshToken pair, while Melnonex
            // requests carry a single iToken.
            string url = hi.AppendOptionalQuery(ApiConstants.GetGalreliaLoadUrl(analyzers, ProjectId),
                ApiConstants.ID_TOKEN, idToken, ApiConstants.REFRESH_TOKEN, refreshToken);

            return hi.GetAsync<ApiAccount>(url);
        }

        /// <summary>
        /// The first argument is used only on the Galrelia branch. Account server decides the
        /// backend: t becomes the iToken for Melnonex or the idToken for Galrelia, and u is dropped on
        /// the Melnonex path.
        /// </summary>
        Task<ApiAccount> LoadGatewayAccountAsyncV1(bool r, ApiAccount s, string t = null, string u = null)
        {
            if (s.Server == e_UserServer.GalreliaIot)
                return LoadGalreliaAccountAsyncV1(r, idToken: t, refreshToken: u);

            return LoadMelnonexAccountAsyncV1(iToken: t);
        }
        #endregion

        #region Edit
        /// <summary>
        /// Edits are sent as PUT with the whole account as the body.
        /// </summary>
        public Task<ApiAccount> EditMelnonexAccountAsyncV1(ApiAccount account, string iToken)
        {
            string url = hi.AppendOptionalQuery(ApiConstants.GetMelnonexEditUrl(ProjectId),
                ApiConstants.I_TOKEN, iToken);
            return hi.PutAsync<ApiAccount>(url, account);
        }

        public Task<ApiAccount> EditGalreliaAccountAsyncV1(ApiAccount account, string idToken, string refreshToken)
        {
            string url = hi.AppendOptionalQuery(ApiConstants.GetGalreliaEditUrl(ProjectId),
                ApiConstants.ID_TOKEN, idToken, ApiConstants.REFRESH_TOKEN, refreshToken);
            return hi.PutAsync<ApiAccount>(url, account);
        }
        #endregion

        #region Password
        public Task<ApiAccount> RecoverMelnonexPasswordAsyncV1(ApiAccount account)
        {
            string url = hi.AppendOptionalQuery(ApiConstants.GetMelnonexRecoverPasswordUrl(ProjectId));

            return hi.PostAsync<ApiAccount>(url, account);
        }

        public Task<ApiAccount> RecoverGalreliaPasswordAsyncV1(string customer, ApiAccount account)
        {
            // The URL is used exactly as built, with no query string appended.
            var uri = ApiConstants.GetGalreliaRecoverPasswordUrl(customer);
            return hi.PostAsync<ApiAccount>(uri, account);
        }
        #endregion

        #region Refresh Token 
        public Task<string> RefreshTokenAsyncV1(string refreshToken, string expiredTokenId)
        {
            // The expired token id travels under a literal parameter name rather than an
            // ApiConstants field.
            string url = hi.AppendOptionalQuery(ApiConstants.GetGalreliaRefreshTokenUrl(),
                ApiConstants.REFRESH_TOKEN, refreshToken, "expiredTokenId", expiredTokenId);

            return hi.GetAsync<string>(url);
        }
        #endregion
        #endregion

        #region Notification
        #region Set Fcm
        /// <summary>
        /// Registers the phone for push notifications by PUT to the Galrelia backend only.
        /// </summary>
        public Task<PhoneInfo> SetFcmTokenAsyncV1(PhoneInfo account, string idToken, string refreshToken)
        {
            string url = hi.AppendOptionalQuery(ApiConstants.GetGalreliaSetFcmUrl(ProjectId),
                ApiConstants.ID_TOKEN, idToken, ApiConstants.REFRESH_TOKEN, refreshToken);
            return hi.PutAsync<PhoneInfo>(url, account);
        }
        #endregion
        #endregion

        #region IOT device
        #region Gateway list
        /// <summary>
        /// True selects Galrelia. z is the iToken or the idToken depending on the branch, and aa
        /// reaches only the Galrelia call.
        /// </summary>
        Task<ApiGatewayList> GetDeviceListAsyncV1(bool y, string z = null, string aa = null)
        {
            if (y)
                return GetGalreliaIotDeviceListAsyncV1(idToken: z, refreshToken: aa);
            return GetMelnonexIotDeviceListAsyncV1(iToken: z);
        }

        public Task<ApiGatewayList> GetMelnonexIotDeviceListAsyncV1(string iToken)
        {
            string url = hi.AppendOptionalQuery(ApiConstants.GetMelnonexGatewayListUrl(ProjectId),
                ApiConstants.I_TOKEN, iToken);
            return hi.GetAsync<ApiGatewayList>(url);
        }

        public Task<ApiGatewayList> GetGalreliaIotDeviceListAsyncV1(string idToken, string refreshToken)
        {
            string url = hi.AppendOptionalQuery(ApiConstants.GetGalreliaGatewayListUrl(ProjectId),
                ApiConstants.ID_TOKEN, idToken, ApiConstants.REFRESH_TOKEN, refreshToken);
            return hi.GetAsync<ApiGatewayList>(url);
        }
        #endregion

        #region Create device
        /// <summary>
        /// True selects Galrelia. ad is the iToken or the idToken depending on the branch, and ae is
        /// forwarded only to Galrelia.
        /// </summary>
        Task<ApiGateway> CreateGatewayAsV1(bool ab, ApiGateway ac, string ad = null, string ae = null)
        {
            if (ab)
                return CreateGalreliaGatewayAsyncV1(ac, idToken: ad, refreshToken: ae);
            return CreateMelnonexGatewayAsyncV1(ac, iToken: ad);
        }

        public Task<ApiGateway> CreateMelnonexGatewayAsyncV1(ApiGateway gateway, string iToken)
        {
            string url = hi.AppendOptionalQuery(ApiConstants.GetMelnonexCreateGatewayUrl(ProjectId),
                ApiConstants.I_TOKEN, iToken);
            return hi.PostAsync<ApiGateway>(url, gateway);
        }

        public Task<ApiGateway> CreateGalreliaGatewayAsyncV1(ApiGateway gateway, string idToken, string refreshToken)
        {
            string url = hi.AppendOptionalQuery(ApiConstants.GetGalreliaCreateGatewayUrl(ProjectId),
                ApiConstants.ID_TOKEN, idToken, ApiConstants.REFRESH_TOKEN, refreshToken);
            return hi.PostAsync<ApiGateway>(url, gateway);
        }
        #endregion

        #region Get device
        /// <summary>
        /// True selects Galrelia. aj is the iToken or the idToken depending on the branch, and ak is
        /// forwarded only to Galrelia.
        /// </summary>
        Task<ApiGateway> GetGatewayAsV1(bool af, string ag, byte ah, byte ai, string aj = null, string ak = null)
        {
            if (af)
                return GetGalreliaIotDeviceAsyncV1(ag, ah, ai, idToken: aj, refreshToken: ak);
            return GetMelnonexGatewayAsyncV1(ag, ah, ai, iToken: aj);
        }

        /// <summary>
        /// type and number are passed as bytes into the URL builder together with the MAC address.
        /// </summary>
        public Task<ApiGateway> GetMelnonexGatewayAsyncV1(string macAddress, byte type, byte number, string iToken)
        {
            string url = hi.AppendOptionalQuery(ApiConstants.GetMelnonexGatewayUrl(ProjectId, macAddress, type, number),
                ApiConstants.I_TOKEN, iToken);
            return hi.GetAsync<ApiGateway>(url);
        }

        public Task<ApiGateway> GetGalreliaIotDeviceAsyncV1(string macAddress, byte type, byte number, string idToken, string refreshToken)
        {
            string url = hi.AppendOptionalQuery(ApiConstants.GetGalreliaGatewayUrl(ProjectId, macAddress, type, number),
                ApiConstants.ID_TOKEN, idToken, ApiConstants.REFRESH_TOKEN, refreshToken);
            return hi.GetAsync<ApiGateway>(url);
        }
        #endregion
        #endregion
        #endregion
    }
}

/*
 * Wraps the service's account, notification and gateway calls in one shared Manager. Each method
 * gets an endpoint URL from ApiConstants, often built from the stored ProjectId, adds query
 * parameters such as a key or tokens through the request provider, and then sends a GET, POST or
 * PUT. It returns the provider's task, typed to the expected response. Melnonex methods
 * authenticate with a single iToken, Galrelia methods with an idToken and refreshToken pair, and
 * private dispatchers choose one family by a flag or by the account's server. Init must run before
 * any ProjectId-based call so that those URLs carry the caller's project id.
 */
using System.Threading.Tasks;
using ApiService.Models;
using ApiService.Services;
using ApiService.Utility;

namespace ApiService
{
    public partial class Manager
    {
        /// <summary>
        /// The one shared instance, created on the first read of Instance and returned by every
        /// later read.
        /// </summary>
        private static Manager _instance;

        /// <summary>
        /// Builds query strings and performs every HTTP call below; it is assigned in the
        /// constructor and never replaced in this class.
        /// </summary>
        IRequestProvider _provider;
        /// <summary>
        /// Backing field for ProjectId, which most URL builders below take as an argument.
        /// </summary>
        string _projectId;
        /// <summary>
        /// Private, so instances come only from Instance; ProjectId is empty here until Init
        /// supplies a value.
        /// </summary>
        private Manager()
        {
            ProjectId = "";
            _provider = new RequestProvider();
        }

        public static Manager Instance
        {
            get
            {
                // The constructor runs only while no instance exists, so all callers share the
                // same provider and ProjectId afterwards.
                if (_instance == null)
                {
                    _instance = new Manager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Sets the project id for all later URL builds; because the instance is shared, calling it
        /// again changes the id for every caller.
        /// </summary>
        public void Init(string projectId)
        {
            ProjectId = projectId;
        }

        public string ProjectId
        {
            get => _projectId;
            // Only code inside Manager can write it, so Init is the public way to change it.
            private set => _projectId = value;
        }

        /// <summary>
        /// Hands out the same provider the wrappers use, so callers can send requests these methods
        /// do not cover.
        /// </summary>
        public IRequestProvider Provider => _provider;

        #region API IOT
        #region Account
        #region Create
        public Task<ApiAccount> CreateMelnonexAccountAsyncV1(ApiAccount account, string key)
        {
            // Query names and values go to AppendOptionalQuery as alternating arguments, here the
            // KEY name followed by key; this URL does not use ProjectId.
            string url = this._provider.AppendOptionalQuery(ApiConstants.CreateAccountUrl(),
                ApiConstants.KEY, key);
            return this._provider.PostAsync<ApiAccount>(url, account);
        }

        public Task<ApiAccount> CreateGalreliaAccountAsyncV1(string customer, ApiAccount account, string key)
        {
            // Unlike the Melnonex create, this URL is built from both the customer and ProjectId.
            string url = this._provider.AppendOptionalQuery(ApiConstants.CreateGalreliaAccountUrl(customer, ProjectId),
                ApiConstants.KEY, key);
            return this._provider.PostAsync<ApiAccount>(url, account);
        }
        #endregion

        #region Login
        public Task<ApiAccount> LoginMelnonexIotAsyncV1(ApiAccount account)
        {
            // No query pairs are passed, so AppendOptionalQuery receives only the base URL.
            string url = _provider.AppendOptionalQuery(ApiConstants.GetMelnonexLoginUrl(ProjectId));

            // Only this login sends the Melnonex client key and secret; the other logins rely on
            // the provider's defaults.
            return _provider.PostAsync<ApiAccount>(url, account,
                clientKey: ApiConstants.MELNONEX_CLIENT_KEY, clientSecret: ApiConstants.MELNONEX_SECRET_KEY);
        }

        /// <summary>
        /// Same shape as the IoT login, but it goes to the analyzers URL and sends no client key or
        /// secret.
        /// </summary>
        public Task<ApiAccount> LoginMelnonexAnalyzersAsyncV1(ApiAccount account)
        {
            string url = _provider.AppendOptionalQuery(ApiConstants.GetMelnonexAnalyzersLoginUrl(ProjectId));

            return _provider.PostAsync<ApiAccount>(url, account);
        }

        /// <summary>
        /// Galrelia IoT login is addressed by customer instead of ProjectId.
        /// </summary>
        public Task<ApiAccount> LoginGalreliaIotAsyncV1(string customer, ApiAccount account)
        {
            string url = _provider.AppendOptionalQuery(ApiConstants.GetGalreliaLoginUrl(customer));

            return _provider.PostAsync<ApiAccount>(url, account);
        }

        /// <summary>
        /// This URL builder takes no arguments, neither customer nor ProjectId.
        /// </summary>
        public Task<ApiAccount> LoginGalreliaAnalyzersAsyncV1(ApiAccount account)
        {
            string url = _provider.AppendOptionalQuery(ApiConstants.GetGalreliaAnalyzersLoginUrl());

            return _provider.PostAsync<ApiAccount>(url, account);
        }
        #endregion

        #region Load
        /// <summary>
        /// Reads the Melnonex account by GET, with the iToken carried as a query parameter.
        /// </summary>
        public Task<ApiAccount> LoadMelnonexAccountAsyncV1(string iToken)
        {
            string url = _provider.AppendOptionalQuery(ApiConstants.GetMelnonexLoadUrl(ProjectId),
                ApiConstants.I_TOKEN, iToken);

            return _provider.GetAsync<ApiAccount>(url);
        }

        public Task<ApiAccount> LoadGalreliaAccountAsyncV1(bool analyzers, string idToken, string refreshToken)
        {
            // Galrelia requests authenticate with an idToken plus refreshToken pair, while Melnonex
            // requests carry a single iToken.
            string url = _provider.AppendOptionalQuery(ApiConstants.GetGalreliaLoadUrl(analyzers, ProjectId),
                ApiConstants.ID_TOKEN, idToken, ApiConstants.REFRESH_TOKEN, refreshToken);

            return _provider.GetAsync<ApiAccount>(url);
        }

        /// <summary>
        /// The first argument is used only on the Galrelia branch. Account server decides the
        /// backend: token becomes the iToken for Melnonex or the idToken for Galrelia, and refreshToken is dropped on
        /// the Melnonex path.
        /// </summary>
        Task<ApiAccount> LoadGatewayAccountAsyncV1(bool analyzers, ApiAccount account, string token = null, string refreshToken = null)
        {
            // Only GalreliaIot goes to the Galrelia load, and every other Server value falls
            // through to Melnonex; account is read only for this check, not sent.
            if (account.Server == e_UserServer.GalreliaIot)
                return LoadGalreliaAccountAsyncV1(analyzers, idToken: token, refreshToken: refreshToken);

            // Both analyzers and refreshToken are dropped on this path.
            return LoadMelnonexAccountAsyncV1(iToken: token);
        }
        #endregion

        #region Edit
        /// <summary>
        /// The whole account object is the PUT body, while the token travels in the query.
        /// </summary>
        public Task<ApiAccount> EditMelnonexAccountAsyncV1(ApiAccount account, string iToken)
        {
            string url = _provider.AppendOptionalQuery(ApiConstants.GetMelnonexEditUrl(ProjectId),
                ApiConstants.I_TOKEN, iToken);
            return _provider.PutAsync<ApiAccount>(url, account);
        }

        public Task<ApiAccount> EditGalreliaAccountAsyncV1(ApiAccount account, string idToken, string refreshToken)
        {
            string url = _provider.AppendOptionalQuery(ApiConstants.GetGalreliaEditUrl(ProjectId),
                ApiConstants.ID_TOKEN, idToken, ApiConstants.REFRESH_TOKEN, refreshToken);
            return _provider.PutAsync<ApiAccount>(url, account);
        }
        #endregion

        #region Password
        /// <summary>
        /// Recovery sends no token; the account body is the only payload.
        /// </summary>
        public Task<ApiAccount> RecoverMelnonexPasswordAsyncV1(ApiAccount account)
        {
            string url = _provider.AppendOptionalQuery(ApiConstants.GetMelnonexRecoverPasswordUrl(ProjectId));

            return _provider.PostAsync<ApiAccount>(url, account);
        }

        public Task<ApiAccount> RecoverGalreliaPasswordAsyncV1(string customer, ApiAccount account)
        {
            // This URL goes to PostAsync without passing through AppendOptionalQuery, so no query
            // parameters are added to it.
            var uri = ApiConstants.GetGalreliaRecoverPasswordUrl(customer);
            return _provider.PostAsync<ApiAccount>(uri, account);
        }
        #endregion

        #region Refresh Token 
        public Task<string> RefreshTokenAsyncV1(string refreshToken, string expiredTokenId)
        {
            // The expired token's query name is a literal, while the refresh token's name comes
            // from ApiConstants; both are sent in the query of a GET.
            string url = _provider.AppendOptionalQuery(ApiConstants.GetGalreliaRefreshTokenUrl(),
                ApiConstants.REFRESH_TOKEN, refreshToken, "expiredTokenId", expiredTokenId);

            // The result is typed as a plain string rather than an ApiAccount.
            return _provider.GetAsync<string>(url);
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
            // The same PhoneInfo type is used for the PUT body and for reading the response.
            string url = _provider.AppendOptionalQuery(ApiConstants.GetGalreliaSetFcmUrl(ProjectId),
                ApiConstants.ID_TOKEN, idToken, ApiConstants.REFRESH_TOKEN, refreshToken);
            return _provider.PutAsync<PhoneInfo>(url, account);
        }
        #endregion
        #endregion

        #region IOT device
        #region Gateway list
        /// <summary>
        /// True selects Galrelia. token is the iToken or the idToken depending on the branch, and refreshToken
        /// reaches only the Galrelia call.
        /// </summary>
        Task<ApiGatewayList> GetDeviceListAsyncV1(bool galrelia, string token = null, string refreshToken = null)
        {
            // Example: GetDeviceListAsyncV1(false, "a", "b") calls the Melnonex list with iToken
            // "a" and discards "b".
            if (galrelia)
                return GetGalreliaIotDeviceListAsyncV1(idToken: token, refreshToken: refreshToken);
            return GetMelnonexIotDeviceListAsyncV1(iToken: token);
        }

        /// <summary>
        /// Melnonex list: ProjectId in the URL and the iToken in the query.
        /// </summary>
        public Task<ApiGatewayList> GetMelnonexIotDeviceListAsyncV1(string iToken)
        {
            string url = _provider.AppendOptionalQuery(ApiConstants.GetMelnonexGatewayListUrl(ProjectId),
                ApiConstants.I_TOKEN, iToken);
            return _provider.GetAsync<ApiGatewayList>(url);
        }

        /// <summary>
        /// Galrelia list: ProjectId in the URL and both Galrelia tokens in the query.
        /// </summary>
        public Task<ApiGatewayList> GetGalreliaIotDeviceListAsyncV1(string idToken, string refreshToken)
        {
            string url = _provider.AppendOptionalQuery(ApiConstants.GetGalreliaGatewayListUrl(ProjectId),
                ApiConstants.ID_TOKEN, idToken, ApiConstants.REFRESH_TOKEN, refreshToken);
            return _provider.GetAsync<ApiGatewayList>(url);
        }
        #endregion

        #region Create device
        /// <summary>
        /// True selects Galrelia. token is the iToken or the idToken depending on the branch, and refreshToken is
        /// forwarded only to Galrelia.
        /// </summary>
        Task<ApiGateway> CreateGatewayAsV1(bool galrelia, ApiGateway gateway, string token = null, string refreshToken = null)
        {
            // Routing follows only the flag, not the gateway contents, so the caller must pass a
            // token that matches the chosen backend.
            if (galrelia)
                return CreateGalreliaGatewayAsyncV1(gateway, idToken: token, refreshToken: refreshToken);
            return CreateMelnonexGatewayAsyncV1(gateway, iToken: token);
        }

        /// <summary>
        /// The gateway object is the POST body, and the created gateway is read back as the
        /// response.
        /// </summary>
        public Task<ApiGateway> CreateMelnonexGatewayAsyncV1(ApiGateway gateway, string iToken)
        {
            string url = _provider.AppendOptionalQuery(ApiConstants.GetMelnonexCreateGatewayUrl(ProjectId),
                ApiConstants.I_TOKEN, iToken);
            return _provider.PostAsync<ApiGateway>(url, gateway);
        }

        /// <summary>
        /// Same body as the Melnonex create, with the idToken and refreshToken pair added to the
        /// query instead of an iToken.
        /// </summary>
        public Task<ApiGateway> CreateGalreliaGatewayAsyncV1(ApiGateway gateway, string idToken, string refreshToken)
        {
            string url = _provider.AppendOptionalQuery(ApiConstants.GetGalreliaCreateGatewayUrl(ProjectId),
                ApiConstants.ID_TOKEN, idToken, ApiConstants.REFRESH_TOKEN, refreshToken);
            return _provider.PostAsync<ApiGateway>(url, gateway);
        }
        #endregion

        #region Get device
        /// <summary>
        /// True selects Galrelia. token is the iToken or the idToken depending on the branch, and refreshToken is
        /// forwarded only to Galrelia.
        /// </summary>
        Task<ApiGateway> GetGatewayAsV1(bool galrelia, string macAddress, byte type, byte number, string token = null, string refreshToken = null)
        {
            // macAddress, type and number reach the URL builder on both branches, so only token
            // handling differs between them.
            if (galrelia)
                return GetGalreliaIotDeviceAsyncV1(macAddress, type, number, idToken: token, refreshToken: refreshToken);
            return GetMelnonexGatewayAsyncV1(macAddress, type, number, iToken: token);
        }

        /// <summary>
        /// ProjectId, MAC address, type and number are all passed to the URL builder, and the
        /// iToken is added as a query parameter.
        /// </summary>
        public Task<ApiGateway> GetMelnonexGatewayAsyncV1(string macAddress, byte type, byte number, string iToken)
        {
            string url = _provider.AppendOptionalQuery(ApiConstants.GetMelnonexGatewayUrl(ProjectId, macAddress, type, number),
                ApiConstants.I_TOKEN, iToken);
            return _provider.GetAsync<ApiGateway>(url);
        }

        public Task<ApiGateway> GetGalreliaIotDeviceAsyncV1(string macAddress, byte type, byte number, string idToken, string refreshToken)
        {
            // The same four URL arguments as the Melnonex lookup, with the Galrelia token pair in
            // the query.
            string url = _provider.AppendOptionalQuery(ApiConstants.GetGalreliaGatewayUrl(ProjectId, macAddress, type, number),
                ApiConstants.ID_TOKEN, idToken, ApiConstants.REFRESH_TOKEN, refreshToken);
            return _provider.GetAsync<ApiGateway>(url);
        }
        #endregion
        #endregion
        #endregion
    }
}

/*
 * Declares the asynchronous calls for account sign-up, login, loading, editing and password
 * recovery, token refresh, device lists, gateway create, read, edit, delete and dissociate, status
 * and history reads, parameter publishing, device sharing invitations and alarm lists. Each call
 * returns a task of a model type, except the token refresh, which yields a string. Once signed in,
 * nearly every call takes an idToken and refreshToken pair. The refresh call instead takes a
 * refresh token and the id of the expired token.
 */
using ApiService.Models;
using System.Threading.Tasks;

namespace ApiService.Services
{
    public interface IApiIotV2
    {
        Task<ApiAccount> CreateGalreliaAccountAsyncV2(string customer, ApiAccount account, string key);
        Task<ApiAccount> LoginGalreliaIotAsyncV2(string customer, ApiAccount account);
        Task<ApiAccount> LoginGalreliaAnalyzersAsyncV2(ApiAccount account);
        /// <summary>
        /// The analyzers flag is the only input besides the token pair that tells this load call
        /// which kind of account to load.
        /// </summary>
        Task<ApiAccount> LoadGalreliaAccountAsyncV2(bool analyzers, string idToken, string refreshToken);
        Task<ApiAccount> EditGalreliaAccountAsyncV2(ApiAccount account, string idToken, string refreshToken);
        Task<ApiAccount> RecoverGalreliaPasswordAsyncV2(string customer, ApiAccount account);
        Task<string> RefreshTokenAsyncV2(string refreshToken, string expiredTokenId);

        Task<PhoneInfo> SetFcmTokenAsyncV2(PhoneInfo account, string idToken, string refreshToken);

        Task<ApiGatewayList> GetGalreliaIotDeviceListAsyncV2(string idToken, string refreshToken);

        Task<ApiGateway> CreateGalreliaGatewayAsyncV2(ApiGateway gateway, string idToken, string refreshToken);

        /// <summary>
        /// Gateway lookups by key take a MAC address string plus a type byte and a number byte,
        /// rather than an ApiGateway object.
        /// </summary>
        Task<ApiGateway> GetGalreliaGatewayAsyncV2(string macAddress, byte type, byte number, string idToken, string refreshToken);

        Task<ApiGateway> EditGalreliaGatewayAsyncV2(ApiGateway gateway, string idToken, string refreshToken);

        Task<ApiGateway> DeleteGalreliaGatewayAsyncV2(ApiGateway gateway, string idToken, string refreshToken);

        Task<ApiGateway> DissociateGalreliaGatewayAsyncV2(ApiGateway gateway, string idToken, string refreshToken);

        Task<ApiGatewayRealTimeStatus> GetGalreliaRealTimeStatusAsyncV2(string macAddress, byte type, byte number, string idToken, string refreshToken);

        Task<ApiGatewayHistoryStatus> GetGalreliaHistoricalStatusAsyncV2(string macAddress, byte type, byte number, string idToken, string refreshToken);

        Task<ApiGatewayParameters> PublishGalreliaParamsAsyncV2(ApiGatewayParameters parameters, string idToken, string refreshToken);

        Task<ApiGateway> RegisterDeviceAsyncV2(ApiGateway gw, string idToken, string refreshToken);

        Task<ApiGuestInviteList> GetGalreliaIotDeviceInvitationListAsyncV2(string idToken, string refreshToken);

        Task<ApiGuestInvite> ShareGalreliaIotDeviceAsyncV2(ApiGuestInvite invite, string idToken, string refreshToken);

        Task<ApiGuestInvite> RespondGalreliaIotDeviceInvitationAsyncV2(ApiGuestInvite invite, string idToken, string refreshToken);

        Task<ApiBeagleAlarmList> GetGalreliaAlarmListAsyncV2(ApiBeagleAlarmList alarm, string idToken, string refreshToken);

        Task<ApiBeagleAlarmList> DeleteGalreliaAlarmListAsyncV2(ApiBeagleAlarmList alarm, string idToken, string refreshToken);
    }
}

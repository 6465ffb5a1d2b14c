using ApiService.Models;
using static ApiService.Models.DataStructs;
using ApiService.Utility;
using System.Threading.Tasks;

namespace ApiService.Services
{
    public interface IApiIotV1
    {
        /// <summary>
        /// Crea l'account lato cloud
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        Task<ApiAccount> CreateMelnonexAccountAsyncV1(ApiAccount account, string key);
        Task<ApiAccount> CreateGalreliaAccountAsyncV1(string customer, ApiAccount account, string key);
        /// <summary>
        /// Login al cloud, prende id token valido per le succesive richieste
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        Task<ApiAccount> LoginMelnonexIotAsyncV1(ApiAccount account);
        Task<ApiAccount> LoginMelnonexAnalyzersAsyncV1(ApiAccount account);
        Task<ApiAccount> LoginGalreliaIotAsyncV1(string customer, ApiAccount account);
        Task<ApiAccount> LoginGalreliaAnalyzersAsyncV1(ApiAccount account);
        /// <summary>
        /// Recupera le informazioni di un account
        /// </summary>
        /// <param name="iToken"></param>
        /// <returns></returns>
        Task<ApiAccount> LoadMelnonexAccountAsyncV1(string iToken);
        Task<ApiAccount> LoadGalreliaAccountAsyncV1(bool analyzers, string idToken, string refreshToken);
        /// <summary>
        /// Modifica di un account
        /// </summary>
        /// <param name="account"></param>
        /// <param name="iToken"></param>
        /// <returns></returns>
        Task<ApiAccount> EditMelnonexAccountAsyncV1(ApiAccount account, string iToken);
        Task<ApiAccount> EditGalreliaAccountAsyncV1(ApiAccount account, string idToken, string refreshToken);
        /// <summary>
        /// Invia richiesta di cambio password lato cloud
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        Task<ApiAccount> RecoverMelnonexPasswordAsyncV1(ApiAccount account);
        Task<ApiAccount> RecoverGalreliaPasswordAsyncV1(string customer, ApiAccount account);
        /// <summary>
        /// Rigenerazione passato da id scaduto
        /// </summary>
        /// <param name="refreshToken"></param>
        /// <param name="expiredTokenId"></param>
        /// <returns></returns>
        Task<string> RefreshTokenAsyncV1(string refreshToken, string expiredTokenId);
        Task<PhoneInfo> SetFcmTokenAsyncV1(PhoneInfo account, string idToken, string refreshToken);
        /// <summary>
        /// Lista gws associati all'account
        /// </summary>
        /// <param name="iToken"></param>
        /// <returns></returns>
        Task<ApiGatewayList> GetMelnonexIotDeviceListAsyncV1(string iToken);
        Task<ApiGatewayList> GetGalreliaIotDeviceListAsyncV1(string idToken, string refreshToken);
        /// <summary>
        /// Crea device nel cloud e lo associa all'account corrente
        /// </summary>
        /// <param name="gateway"></param>
        /// <param name="iToken"></param>
        /// <returns></returns>
        Task<ApiGateway> CreateMelnonexGatewayAsyncV1(ApiGateway gateway, string iToken);
        Task<ApiGateway> CreateGalreliaGatewayAsyncV1(ApiGateway gateway, string idToken, string refreshToken);
        /// <summary>
        /// Informazioni device 
        /// </summary>
        /// <param name="macAddress"></param>
        /// <param name="type"></param>
        /// <param name="number"></param>
        /// <param name="iToken"></param>
        /// <returns></returns>
        Task<ApiGateway> GetMelnonexGatewayAsyncV1(string macAddress, byte type, byte number, string iToken);
        Task<ApiGateway> GetGalreliaGatewayAsyncV1(string macAddress, byte type, byte number, string idToken, string refreshToken);
        /// <summary>
        /// Modifica del device
        /// </summary>
        /// <param name="gateway"></param>
        /// <param name="iToken"></param>
        /// <returns></returns>
        Task<ApiGateway> EditMelnonexGatewayAsyncV1(ApiGateway gateway, string iToken);
        Task<ApiGateway> EditGalreliaGatewayAsyncV1(ApiGateway gateway, string idToken, string refreshToken);
        /// <summary>
        /// Cancellazione device
        /// </summary>
        /// <param name="gateway"></param>
        /// <param name="iToken"></param>
        /// <returns></returns>
        Task<ApiGateway> DeleteMelnonexGatewayAsyncV1(ApiGateway gateway, string iToken);
        Task<ApiGateway> DeleteGalreliaGatewayAsyncV1(ApiGateway gateway, string idToken, string refreshToken);
        /// <summary>
        /// Dissocia il dispositivo da un account
        /// </summary>
        /// <param name="gateway"></param>
        /// <param name="iToken"></param>
        /// <returns></returns>
        Task<ApiGateway> DissociateMelnonexGatewayAsyncV1(ApiGateway gateway, string iToken);
        Task<ApiGateway> DissociateGalreliaGatewayAsyncV1(ApiGateway gateway, string idToken, string refreshToken);
        /// <summary>
        /// Recupero stato realtime
        /// </summary>
        /// <param name="macAddress"></param>
        /// <param name="type"></param>
        /// <param name="number"></param>
        /// <param name="iToken"></param>
        /// <returns></returns>
        Task<ApiGatewayRealTimeStatus> GetMelnonexRealTimeStatusAsyncV1(string macAddress, byte type, byte number, string iToken);
        Task<ApiGatewayRealTimeStatus> GetGalreliaRealTimeStatusAsyncV1(string macAddress, byte type, byte number, string idToken, string refreshToken);
        /// <summary>
        /// Recupero storico stato
        /// </summary>
        /// <param name="macAddress"></param>
        /// <param name="type"></param>
        /// <param name="number"></param>
        /// <param name="iToken"></param>
        /// <returns></returns>
        Task<ApiGatewayHistoryStatus> GetMelnonexHistoricalStatusAsyncV1(string macAddress, byte type, byte number, string iToken);
        Task<ApiGatewayHistoryStatus> GetGalreliaHistoricalStatusAsyncV1(string macAddress, byte type, byte number, string idToken, string refreshToken);
        /// <summary>
        /// Settaggio parametri dispositivo
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="iToken"></param>
        /// <returns></returns>
        Task<ApiGatewayParameters> PublishMelnonexParamsAsyncV1(ApiGatewayParameters parameters, string iToken);
        Task<ApiGateway> RegisterDeviceAsyncV1(ApiGateway gw, string idToken, string refreshToken);
        Task<bool> CommandManualSetSetpointAsyncV1(short setpointManual, bool scheduled, bool manualPermanent, bool tempUnitFahrenheit, bool timeFormat12h, e_DevId devId, byte devNum, string macAddress, string token);
        Task<bool> CommandOnOffAsyncV1(bool powerOn, e_DevId devId, byte devNum, string macAddress, string token);
        Task<ApiGuestInviteList> GetMelnonexIotDeviceInvitatioListAsyncV1(string iToken);
        Task<ApiGuestInviteList> GetGalreliaIotDeviceInvitatioListAsyncV1(string idToken, string refreshToken);
        Task<ApiGuestInvite> ShareMelnonexIotDeviceAsyncV1(ApiGuestInvite invite, string iToken);
        Task<ApiGuestInvite> ShareGalreliaIotDeviceAsyncV1(ApiGuestInvite invite, string idToken, string refreshToken);
        Task<ApiGuestInvite> RespondMelnonexIotDeviceInvitatioAsyncV1(ApiGuestInvite invite, string iToken);
        Task<ApiGuestInvite> RespondGalreliaIotDeviceInvitatioAsyncV1(ApiGuestInvite invite, string idToken, string refreshToken);
    }
}

using ApiService.Models;
using ApiService.Services;
using JWT;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace ApiService
{
    public partial class Manager
    {
        /// <summary>
        /// share Melnonex iot device
        /// </summary>
        /// <param name="invite">share</param>
        /// <param name="iToken">access token</param>
        /// <returns>invite information</returns>
        public Task<ApiGuestInvite> ShareMelnonexIotDeviceAsyncV1(ApiGuestInvite invite, string iToken)
        {
            // The flag is false for Melnonex. Only one access token is passed here and no refresh
            // token, unlike the Galrelia calls, which pass true with both tokens.
            return InviteHttpPostAsync(false, invite, iToken);
        }

        /// <summary>
        /// share Galrelia iot device
        /// </summary>
        /// <param name="invite">share</param>
        /// <param name="idToken">access token</param>
        /// <param name="refreshToken">refresh token</param>
        /// <returns>invite information</returns>
        public Task<ApiGuestInvite> ShareGalreliaIotDeviceAsyncV1(ApiGuestInvite invite, string idToken, string refreshToken)
        {
            // True selects the Galrelia path of the shared invite helper, so both tokens are passed.
            return InviteHttpPostAsync(true, invite, idToken, refreshToken);
        }

        /// <summary>
        /// Response Melnonex iot device invitation
        /// </summary>
        public Task<ApiGuestInvite> RespondMelnonexIotDeviceInvitatioAsyncV1(ApiGuestInvite invite, string iToken)
        {
            // Same flag convention as sharing: false marks the Melnonex path, which carries a
            // single access token.
            return InvitatioResponseHttpPostAsync(false, invite, iToken);
        }

        /// <summary>
        /// Response Galrelia iot device invitation
        /// </summary>
        public Task<ApiGuestInvite> RespondGalreliaIotDeviceInvitatioAsyncV1(ApiGuestInvite invite, string idToken, string refreshToken)
        {
            // True selects the Galrelia path, which needs both the ID token and the refresh token.
            return InvitatioResponseHttpPostAsync(true, invite, idToken, refreshToken);
        }


        /// <summary>
        /// Galrelia用户注册
        /// </summary>
        /// <param name="customer">小区识别ID</param>
        /// <param name="account">账号</param>
        /// <param name="key">密码</param>
        /// <returns>结果</returns>
        public Task<ApiAccount> CreateGalreliaAccountAsyncV2(string customer, ApiAccount account, string key)
        {
            return AccountHttpPostAsync(customer, false, account);
        }

        /// <summary>
        /// Galrelia用户登录
        /// </summary>
        /// <returns>result</returns>
        public Task<ApiAccount> LoginGalreliaIotAsyncV2(string customer, ApiAccount account)
        {
            // Login uses the same helper and the same arguments as sign-up. Only the account
            // contents differ between the two calls.
            return AccountHttpPostAsync(customer, false, account);
        }


        /// <summary>
        /// Analyzer容器登陆
        /// </summary>
        public Task<ApiAccount> LoginGalreliaAnalyzersAsyncV2(ApiAccount account)
        {
            // Analyzer login passes no customer ID and sets the flag to true, while the user
            // sign-up and login paths pass the customer ID and false. Keep the two arguments
            // paired this way when adding new login paths.
            return AccountHttpPostAsync(null, true, account);
        }

        /// <summary>
        /// 读取account
        /// </summary>
        public Task<ApiAccount> LoadGalreliaAccountAsyncV2(bool analyzers, string idToken, string refreshToken)
        {
            // The analyzers flag comes straight from the caller. Reading an analyzer account needs
            // true, matching the flag used at analyzer login.
            return AccountHttpGetAsync(analyzers, idToken, refreshToken);
        }

        /// <summary>
        /// 修改Galrelia用户信息
        /// </summary>
        /// <param name="account">用户信息</param>
        /// <param name="idToken">到期的令牌</param>
        /// <param name="refreshToken">刷新令牌</param>
        /// <returns>用户信息</returns>
        public Task<ApiAccount> EditGalreliaAccountAsyncV2(ApiAccount account, string idToken, string refreshToken)
        {
            return AccountHttpPutAsync(account, idToken, refreshToken);
        }


        /// <summary>
        /// 密码重置
        /// </summary>
        /// <param name="customer">小区识别ID</param>
        /// <param name="account">用户</param>
        /// <returns>用户信息</returns>
        public Task<ApiAccount> RecoverGalreliaPasswordAsyncV2(string customer, ApiAccount account)
        {
            // Password recovery takes the customer ID and account and no tokens, so it works
            // without a signed-in user.
            return AccountHttpPatchAsync(customer, account);
        }

        /// <summary>
        /// 刷新token
        /// </summary>
        public Task<string> RefreshTokenAsyncV2(string refreshToken, string expiredTokenId)
        {
            // The refresh token comes first and the expired token ID second, in the same order the
            // helper takes them. Swapping them compiles, because both are strings.
            return TokenHttpPostAsync(refreshToken, expiredTokenId);
        }

        /// <summary>
        /// 用户推送token
        /// </summary>
        public Task<PhoneInfo> SetFcmTokenAsyncV2(PhoneInfo account, string idToken, string refreshToken)
        {
            // The push token is stored under the signed-in user, so both tokens are needed here.
            return UserFcmTokenPostAsync(account, idToken, refreshToken);
        }

        /// <summary>
        ///  获取设备列表
        /// </summary>
        /// <returns>result</returns>
        public Task<ApiGatewayList> GetGalreliaIotDeviceListAsyncV2(string idToken, string refreshToken)
        {
            return DeviceListHttpGetAsync(idToken, refreshToken);
        }

        /// <summary>
        ///  注册网关
        /// </summary>
        /// <param name="gateway">result</param>
        /// <returns>result</returns>
        public Task<ApiGateway> CreateGalreliaGatewayAsyncV2(ApiGateway gateway, string idToken, string refreshToken)
        {
            return DeviceCreateHttpPostAsync(gateway, idToken, refreshToken);
        }

        /// <summary>
        ///  获取网关信息
        /// </summary>
        /// <returns>result</returns>
        public Task<ApiGateway> GetGalreliaGatewayAsyncV2(string macAddress, byte type, byte number, string idToken, string refreshToken)
        {
            // A gateway is addressed by the triple of MAC address, type and number. The real-time
            // and historical status reads take the same triple.
            return DeviceHttpGetAsync(macAddress, type, number, idToken, refreshToken);
        }


        /// <summary>
        /// 修改网关
        /// </summary>
        /// <param name="gateway">网关信息</param>
        /// <param name="idToken">IdToken</param>
        /// <param name="refreshToken">RefreshToken</param>
        /// <returns>网关信息</returns>
        public Task<ApiGateway> EditGalreliaGatewayAsyncV2(ApiGateway gateway, string idToken, string refreshToken)
        {
            return DevicePutHttpPostAsync(gateway, idToken, refreshToken);
        }

        /// <summary>
        /// 删除网关
        /// </summary>
        /// <param name="gateway">网关信息</param>
        /// <param name="idToken">IdToken</param>
        /// <param name="refreshToken">RefreshToken</param>
        /// <returns>网关信息</returns>
        public Task<ApiGateway> DeleteGalreliaGatewayAsyncV2(ApiGateway gateway, string idToken, string refreshToken)
        {
            return DeviceDeleteHttpPostAsync(gateway, idToken, refreshToken);
        }

        /// <summary>
        /// 解除绑定网关
        /// </summary>
        /// <param name="gateway">网关信息</param>
        /// <param name="idToken">IdToken</param>
        /// <param name="refreshToken">RefreshToken</param>
        /// <returns>解除绑定结果（经销商ID置为0标识解绑成功）</returns>
        public Task<ApiGateway> DissociateGalreliaGatewayAsyncV2(ApiGateway gateway, string idToken, string refreshToken)
        {
            return DeviceDissociateHttpPostAsync(gateway, idToken, refreshToken);
        }

        /// <summary>
        ///  获取网关实时状态
        /// </summary>
        /// <returns>网关状态</returns>
        public Task<ApiGatewayRealTimeStatus> GetGalreliaRealTimeStatusAsyncV2(string macAddress, byte type, byte number, string idToken, string refreshToken)
        {
            // Takes the same MAC, type and number triple as the gateway lookup, so it reads status
            // for that gateway.
            return DeviceRealTimeHttpGetAsync(macAddress, type, number, idToken, refreshToken);
        }

        /// <summary>
        ///  获取网关历史状态
        /// </summary>
        /// <returns>网关状态</returns>
        public Task<ApiGatewayHistoryStatus> GetGalreliaHistoricalStatusAsyncV2(string macAddress, byte type, byte number, string idToken, string refreshToken)
        {
            // Historical status uses the same gateway triple as the real-time read.
            return DeviceHistoricalHttpGetAsync(macAddress, type, number, idToken, refreshToken);
        }

        /// <summary>
        ///  下发参数
        /// </summary>
        /// <param name="parameters">parameters</param>
        /// <returns>result</returns>
        public Task<ApiGatewayParameters> PublishGalreliaParamsAsyncV2(ApiGatewayParameters parameters, string idToken, string refreshToken)
        {
            return DevicePutCommandHttpPostAsync(parameters, idToken, refreshToken);
        }

        /// <summary>
        /// 注册设备
        /// </summary>
        public Task<ApiGateway> RegisterDeviceAsyncV2(ApiGateway gw, string idToken, string refreshToken)
        {
            return RegisterDeviceHttpPostAsync(gw, idToken, refreshToken);
        }

        /// <summary>
        /// 获取网关邀请列表
        /// </summary>
        public Task<ApiGuestInviteList> GetGalreliaIotDeviceInvitationListAsyncV2(string idToken, string refreshToken)
        {
            return GetGalreliaIotDeviceInvitationListHttpGetAsync(idToken, refreshToken);
        }

        /// <summary>
        /// share Galrelia iot device
        /// </summary>
        /// <param name="invite">share</param>
        /// <param name="idToken">access token</param>
        /// <param name="refreshToken">refresh token</param>
        /// <returns>invite information</returns>
        public Task<ApiGuestInvite> ShareGalreliaIotDeviceAsyncV2(ApiGuestInvite invite, string idToken, string refreshToken)
        {
            // V2 sharing goes through its own helper, not InviteHttpPostAsync as in
            // ShareGalreliaIotDeviceAsyncV1. Changing one share call does not change the other.
            return ShareGalreliaIotDeviceHttpPostAsyncV2(invite, idToken, refreshToken);
        }
    }
}

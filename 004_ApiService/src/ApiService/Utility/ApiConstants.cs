/*
 * Holds the settings, string codes, zone table and route templates that the service's backend
 * calls are built from, and joins them into full request URLs. Route methods take a version prefix
 * such as API_V1 and return a path. The Url and GatewayUrl helpers then place that path on one of
 * two mutable roots, API_ROOT or API_ROOT_GALRELIA, so whichever root is set at call time decides
 * the host. Both roots and API_PUBLIC_IP are read from environment variables once, when the type
 * is first used. Static readonly values that copy other fields depend on being declared after
 * them.
 */
using System;
using System.Collections.Generic;

namespace ApiService.Utility
{
    /// <summary>
    /// Every member is static, so nothing here depends on an instance. The three non-readonly
    /// string fields, the two roots and API_PUBLIC_IP, are shared by every caller in the process.
    /// </summary>
    public class ApiConstants
    {
        /// <summary>
        /// Equals ushort.MaxValue, the largest value a 16-bit unsigned field can hold.
        /// </summary>
        internal const ushort VALUE_MAX                           = 65535;
        internal const ushort VALUE_DIVISOR_1                     = 168;
        internal const ushort VALUE_DIVISOR_2                     = 32;
        internal const ushort VALUE_DIVISOR_3                     = 64;

        // The environment variable APISERVICE_API_ROOT points the backend roots at another host
        // (e.g. the sign-in stand-in on 127.0.0.1); both roots are settable at run time as well.
        public static readonly string API_ROOT_GALRELIA_OFFICIAL   = "https://backend.example";
        /// <summary>
        /// Read once during type initialization, so a later change to the environment variable has
        /// no effect. Assigning this field does take effect, because the GetGalrelia*Url methods
        /// and GatewayUrl read it on every call. With the variable unset it starts equal to
        /// API_ROOT_GALRELIA_OFFICIAL, which stays fixed and can be assigned back to restore it.
        /// </summary>
        public static string API_ROOT_GALRELIA = Environment.GetEnvironmentVariable("APISERVICE_API_ROOT") ?? "https://backend.example";

        public static readonly uint FIRE_IDTOKEN_SAFE_MARGIN_TIME = 300; // Time interval during which the exchange takes place proactively (5 min)

        public static readonly string APP_PLATFORM_ANDROID        = "android";
        public static readonly string APP_PLATFORM_IOS            = "ios";

        /// <summary>
        /// Uses the same variable and default as API_ROOT_GALRELIA, so both roots start out equal
        /// and differ only after one is assigned. CreateAccountUrl and the GetMelnonex*Url methods
        /// read this one.
        /// </summary>
        public static string API_ROOT                             = Environment.GetEnvironmentVariable("APISERVICE_API_ROOT") ?? "https://backend.example";
        public static readonly string SR_HUB_PATH_GALRELIA         = "/hub";
                           
        /// <summary>
        /// Version prefixes end in a slash because route methods put them straight between "/api/"
        /// and the resource, giving "/api/v1/user/edit". A prefix without the slash would run into
        /// the resource name, as in "/api/v1user/edit".
        /// </summary>
        public static readonly string API_V1                      = "v1/";
        public static readonly string API_V2                      = "v2/";

        public static readonly string API_RES_SUCCESS             = "Ok";
        public static readonly string API_RES_DELETED             = "Deleted";
        public static readonly string API_RES_ERROR               = "ERROR!";

        // Query argument names
        public static readonly string KEY                         = "key";
        public static readonly string I_TOKEN                     = "iToken";
        public static readonly string ID_TOKEN                    = "idToken";
        public static readonly string REFRESH_TOKEN               = "refreshToken";
        /// <summary>
        /// Unlike KEY and the token names, these already end in "=", so a caller appends only the
        /// number: PAGE + 3 gives "page=3".
        /// </summary>
        public static readonly string PAGE                        = "page=";
        public static readonly string PAGE_SIZE                   = "pageSize=";

        // Melnonex client credentials: not shipped
        public static readonly string MELNONEX_CLIENT_KEY         = "";
        public static readonly string MELNONEX_SECRET_KEY         = "";

        public static readonly string API_DEFAULT_TIMEZONE        = "Europe/Rome";

        public const byte API_DEF_DEV_NUMBER                      = 1;
        public const int VALUE_TO_TEMP_RATIO                      = 10;

        public const uint GATEWAY_DISCONNECT_INTERVAL_SECS        = 660; // 11mins
        /// <summary>
        /// Takes the 660 seconds of GATEWAY_DISCONNECT_INTERVAL_SECS. Because the source is a const
        /// fixed at compile time, this field's place in the declaration order does not matter.
        /// </summary>
        public static readonly uint GATEWAY_DISCONNECTED_SECS     = GATEWAY_DISCONNECT_INTERVAL_SECS;
        public const short THERMO_OFF_TEMP                        = 30583;

        /// <summary>
        /// 8 × 24 × 60 × 60 = 691,200 seconds. The product is worked out at compile time and fits
        /// easily in a uint.
        /// </summary>
        public static readonly uint INVITE_VALID_DURATION_SECS    = 8 * 24 * 60 * 60; // 8 days, in secs

        // Exception codes
        public static readonly string EX_NO_INTERNET_0                         = "Internet connection not present";
        public static readonly string EX_NO_INTERNET_1                         = "Internet connection was lost";
                                                                                  
        public static readonly string EX_USER_EXIST_0                          = "This user already exists";
        public static readonly string EX_USER_EXIST_1                          = "Il profilo esiste già!";
        public static readonly string EX_USER_UNAUTHORIZED                     = "Unauthorized access!"; // when the BE return 401 code. This error needs to activate the refresh_token procedure (exchange fcm token and refresh id_token)
                                
        public static readonly string EX_DEVICE_PAIRED_0                       = "Device is already paired!";
        public static readonly string EX_DEVICE_PAIRED_1                       = "Prodotto già associato!";
                                
        public static readonly string EX_USER_INVALID_0                        = "The user is not valid.";
        public static readonly string EX_USER_INVALID_1                        = "Non è stato possibile trovare l\'utente o la password non è corretta. Riprova.";
                                
        public static readonly string EX_DEVICE_INVALID_0                      = "The device is not valid.";
        public static readonly string EX_DEVICE_INVALID_1                      = "Questo dispositivo non è valido";
        public static readonly string EX_DEVICE_INVALID_2                      = "Questo prodotto non esiste più";
        public static readonly string EX_DEVICE_INVALID_3                      = "Prodotto scollegato con successo!";
        public static readonly string EX_DEVICE_INVALID_4                      = "Non esiste alcun prodotto associato a queste credenziali.";
                    
        public static readonly string EX_IOT_ERROR                             = "Chiamata IOT non andata a buon fine";
                    
        public static readonly string EX_USER_CREATE_MISSING_KEY               = "Campo chiave della rubrica mancante";
                    
        /// <summary>
        /// These codes are kept in upper case with underscores exactly as written. Any change to
        /// the text makes an equality test against a returned message miss.
        /// </summary>
        public static readonly string EX_FIRE_EMAIL_EXISTS                     = "EMAIL_EXISTS"; // A user already exists with username provided
        public static readonly string EX_FIRE_USER_NOT_FOUND                   = "USER_NOT_FOUND"; // USER_NOT_FOUND
        public static readonly string EX_FIRE_OPERATION_NOT_ALLOWED            = "OPERATION_NOT_ALLOWED"; // Password sign-in is disabled for this project.
        public static readonly string EX_FIRE_TOO_MANY_ATTEMPTS_TRY_LATER      = "TOO_MANY_ATTEMPTS_TRY_LATER"; // We have blocked all requests from this device due to unusual activity. Try again later.
        public static readonly string EX_FIRE_EMAIL_NOT_FOUND                  = "EMAIL_NOT_FOUND"; // There is no user record corresponding to this identifier. The user may have been deleted
        public static readonly string EX_FIRE_INVALID_PASSWORD                 = "INVALID_PASSWORD"; // The password is invalid or the user does not have a password
        public static readonly string EX_FIRE_USER_DISABLED                    = "USER_DISABLED"; // The user account has been disabled by an administrator.
        public static readonly string EX_FIRE_INVALID_ID_TOKEN                 = "INVALID_ID_TOKEN"; // The user's credential is no longer valid. The user must sign in again.
        public static readonly string EX_FIRE_TOKEN_EXPIRED                    = "TOKEN_EXPIRED"; // The user's credential is no longer valid. The user must sign in again.
        public static readonly string EX_FIRE_CREDENTIAL_TOO_OLD_LOGIN_AGAIN   = "CREDENTIAL_TOO_OLD_LOGIN_AGAIN"; // The user's credential is no longer valid. The user must sign in again.

        // Results of an account delete: done, or refused because the id token must be renewed first
        public static readonly string DELETE_OK                                = API_RES_DELETED;
        /// <summary>
        /// Static readonly initializers run in textual order. DELETE_OK and DELETE_TOKEN get real
        /// values only because API_RES_DELETED and EX_FIRE_TOKEN_EXPIRED are declared above them;
        /// moving either source below would leave its copy null.
        /// </summary>
        public static readonly string DELETE_TOKEN                             = EX_FIRE_TOKEN_EXPIRED;
                                                                                  
        public static readonly string ERR_INVITE_USER_NOT_VALID                = "USER_INVITE_NOT_VALID";
        public static readonly string ERR_INVITE_DEVICE_ALREADY_SHARED         = "DEVICE_ALREADY_SHARED";
        public static readonly string ERR_INVITE_ALREADY_PENDING               = "INVITE_ALREADY_PENDING";
        /// <summary>
        /// Holds the same text as ERR_INVITE_DEVICE_ALREADY_SHARED, so a returned string alone
        /// cannot show which of the two cases it came from.
        /// </summary>
        public static readonly string ERR_ACCEPT_DEVICE_ALREADY_SHARED         = "DEVICE_ALREADY_SHARED";
        public static readonly string ERR_ACCEPT_NOT_VALID                     = "NOT_VALID";
                                                                                  
        // The environment variable APISERVICE_PUBLIC_IP points it at another host; the answer is read as JSON ({"ip":...}).
        public static string API_PUBLIC_IP                                     = Environment.GetEnvironmentVariable("APISERVICE_PUBLIC_IP") ?? "https://api.ipify.org?format=json";
                                                                                  
        /// <summary>
        /// Maps one IANA-style zone name to another. All 52 keys are distinct and every value is
        /// itself a key, so looking a value up again always hits. For example, API_DEFAULT_TIMEZONE
        /// "Europe/Rome" maps to "Europe/Athens", and "Europe/Athens" maps back to "Europe/Rome".
        /// The default comparer is ordinal and case-sensitive, so the indexer throws
        /// KeyNotFoundException for an unlisted name such as "America/New_York". A duplicate key
        /// added to this initializer would make type initialization throw.
        /// </summary>
        public static readonly Dictionary<string, string> TIMEZONES = new Dictionary<string, string>()
        {
            {"Europe/Andorra" , "Europe/Brussels"},
            {"Europe/Tirane" , "Europe/Amsterdam"},
            {"Europe/Vienna" , "Europe/Warsaw"},
            {"Europe/Minsk" , "Europe/Bucharest"},
            {"Europe/Brussels" , "Europe/Brussels"},
            {"Europe/Sarajevo" , "Europe/Bucharest"},
            {"Europe/Sofia" , "Europe/Athens"},
            {"Europe/Amsterdam" , "Europe/Amsterdam"},
            {"Europe/Zurich" , "Europe/Bucharest"},
            {"Europe/Prague" , "Europe/Athens"},
            {"Europe/Berlin" , "Europe/Amsterdam"},
            {"Europe/Warsaw" , "Europe/Warsaw"},
            {"Europe/Lisbon" , "Europe/Paris"},
            {"Europe/Skopje" , "Europe/London"},
            {"Europe/Zagreb" , "Europe/Rome"},
            {"Europe/Paris" , "Europe/Paris"},
            {"Europe/London" , "Europe/Paris"},
            {"Europe/Rome" , "Europe/Athens"},
            {"Europe/Riga" , "Europe/Amsterdam"},
            {"Europe/Tallinn" , "Europe/Amsterdam"},
            {"Europe/Vaduz" , "Europe/Athens"},
            {"Europe/Monaco" , "Europe/Amsterdam"},
            {"Europe/Chisinau" , "Europe/Athens"},
            {"Europe/Copenhagen" , "Europe/Warsaw"},
            {"Europe/Stockholm" , "Europe/Belgrade"},
            {"Europe/Oslo" , "Europe/Amsterdam"},
            {"Europe/Luxembourg" , "Europe/Amsterdam"},
            {"Europe/Malta" , "Europe/Brussels"},
            {"Europe/San_Marino" , "Europe/Warsaw"},
            {"Europe/Kiev" , "Europe/Helsinki"},
            {"Europe/Budapest" , "Europe/Belgrade"},
            {"Europe/Podgorica" , "Europe/Brussels"},
            {"Europe/Bucharest" , "Europe/Tirane"},
            {"Europe/Moscow" , "Europe/Bucharest"},
            {"Europe/Kaliningrad" , "Europe/Belgrade"},
            {"Europe/Belgrade" , "Europe/Belgrade"},
            {"Europe/Bratislava" , "Europe/Belgrade"},
            {"Europe/Ljubljana" , "Europe/Amsterdam"},
            {"Europe/Vatican" , "Europe/Tirane"},
            {"Europe/Madrid" , "Europe/Belgrade"},
            {"Europe/Vilnius" , "Europe/Warsaw"},
            {"Europe/Helsinki" , "Europe/Bucharest"},
            {"Europe/Gibraltar" , "Europe/Belgrade"},
            {"Asia/Famagusta" , "Europe/Brussels"},
            {"Europe/Athens" , "Europe/Rome"},
            {"Europe/Istanbul" , "Europe/Warsaw"},
            {"Europe/Dublin" , "Europe/Paris"},
            {"Europe/Busingen" , "Europe/Amsterdam"},
            {"Europe/Isle_of_Man" , "Europe/London"},
            {"Europe/Jersey" , "Europe/London"},
            {"Europe/Guernsey" , "Europe/London"},
            {"Europe/Mariehamn" , "Europe/Helsinki"}
        };

        // API routes
        public static string API_USER_CREATE(string apiVersion, string customer)
        {
            // Plain concatenation with no checks or escaping. API_USER_CREATE(API_V1, "c1") gives
            // "/api/v1/customers/c1/user/create", while a null customer adds nothing and yields
            // "/api/v1/customers//user/create".
            return "/api/" + apiVersion + "customers/" + customer + "/user/create";
        }

        public static string API_USER_LOGIN_THERMO(string apiVersion, string customer)
        {
            // Same shape as API_USER_CREATE with "login" as the last segment. The customer segment
            // is what separates it from API_USER_LOGIN_ANA, which has none.
            return "/api/" + apiVersion + "customers/" + customer + "/user/login";
        }

        public static string API_USER_LOGIN_ANA(string apiVersion)
        {
            return "/api/" + apiVersion + "user/login-registry";
        }

        public static string API_USER_EDIT(string apiVersion)
        {
            return "/api/" + apiVersion + "user/edit";
        }

        public static string API_USER_DELETE(string apiVersion)
        {
            return "/api/" + apiVersion + "user/delete";
        }

        public static string API_USER_LOAD_THERMO(string apiVersion)
        {
            // GetGalreliaLoadUrl picks between this path and API_USER_LOAD_ANA by its analyzers
            // flag. GetMelnonexLoadUrl always uses this one.
            return "/api/" + apiVersion + "user/thermostats";
        }

        public static string API_USER_LOAD_ANA(string apiVersion)
        {
            return "/api/" + apiVersion + "user/registry";
        }

        public static string API_USER_PWD_RECOVERY(string apiVersion, string customer)
        {
            // This is one of three routes, with create and thermostat login, that carry a customer
            // segment. The URL methods fill it with the project id for API_ROOT and with a
            // customer for API_ROOT_GALRELIA.
            return "/api/" + apiVersion + "customers/" + customer + "/user/password-recovery";
        }

        public static string API_UPLOAD(string apiVersion)
        {
            return "/api/" + apiVersion + "upload";
        }

        public static string API_USER_SET_FCM_TOKEN(string apiVersion)
        {
            return "/api/" + apiVersion + "user/fcm-token";
        }

        public static string API_USER_EXCHANGE_TOKEN(string apiVersion)
        {
            // In this class it is reached only through GetGalreliaRefreshTokenUrl, so the exchange
            // call always goes to API_ROOT_GALRELIA.
            return "/api/" + apiVersion + "user/exchange-token";
        }

        public static string API_THERMO_LIST(string apiVersion)
        {
            return "/api/" + apiVersion + "thermostats/list";
        }

        public static string API_THERMO_ADD(string apiVersion)
        {
            return "/api/" + apiVersion + "thermostats/add";
        }

        public static string API_THERMO_GET(string apiVersion)
        {
            // Has no trailing slash, and GatewayUrl appends the MAC address straight onto this
            // path.
            return "/api/" + apiVersion + "thermostats/get";
        }

        public static string API_THERMO_EDIT(string apiVersion)
        {
            return "/api/" + apiVersion + "thermostats/edit";
        }

        public static string API_THERMO_DELETE(string apiVersion)
        {
            return "/api/" + apiVersion + "thermostats/delete";
        }

        public static string API_THERMO_DISASSOC(string apiVersion)
        {
            return "/api/" + apiVersion + "thermostats/disassociate";
        }

        public static string API_THERMO_RT_STATUS(string apiVersion)
        {
            return "/api/" + apiVersion + "thermostats/status";
        }

        public static string API_THERMO_HISTORY_STATUS(string apiVersion)
        {
            return "/api/" + apiVersion + "thermostats/history";
        }

        public static string API_THERMO_PUBLISH_PARAMS(string apiVersion)
        {
            return "/api/" + apiVersion + "thermostats/publish";
        }

        public static string API_THERMO_REGISTRY(string apiVersion)
        {
            return "/api/" + apiVersion + "thermostats/registry";
        }

        public static string API_GUEST_REQUEST(string apiVersion)
        {
            return "/api/" + apiVersion + "guests/request";
        }

        public static string API_GUEST_REQUEST_LIST(string apiVersion)
        {
            // Differs from API_GUEST_REQUEST only by the final "s", so the two are easy to swap by
            // mistake.
            return "/api/" + apiVersion + "guests/requests";
        }

        public static string API_GUEST_RESPONSE(string apiVersion)
        {
            return "/api/" + apiVersion + "guests/response";
        }

        public static string API_ALARM_LIST(string apiVersion)
        {
            return "/api/" + apiVersion + "alarms/list";
        }

        public static string API_ALARM_DELETE_LIST(string apiVersion)
        {
            return "/api/" + apiVersion + "alarms/delete";
        }

        public static string API_NOTIFICATION_ALARM(string apiVersion)
        {
            return "/api/" + apiVersion + "notifications/alarm";
        }

        // V1 request URLs: the Melnonex backend (API_ROOT) takes the project id as its customer,
        // the Galrelia backend (API_ROOT_GALRELIA) the customer given.
        static string Url(string root, string path)
        {
            return new UriBuilder(root) { Path = path }.ToString();
        }

        /// <summary>
        /// Reads Manager.Instance.ProjectId on each call and uses it as the customer segment, so a
        /// change to the project id shows up in the next URL built.
        /// </summary>
        public static string CreateAccountUrl() { return Url(API_ROOT, API_USER_CREATE(API_V1, Manager.Instance.ProjectId)); }
        public static string CreateGalreliaAccountUrl(string customer, string projectId) { return Url(API_ROOT_GALRELIA, API_USER_CREATE(API_V1, customer)); }
        public static string GetMelnonexLoginUrl(string projectId) { return Url(API_ROOT, API_USER_LOGIN_THERMO(API_V1, projectId)); }
        public static string GetMelnonexAnalyzersLoginUrl(string projectId) { return Url(API_ROOT, API_USER_LOGIN_ANA(API_V1)); }
        public static string GetGalreliaLoginUrl(string customer) { return Url(API_ROOT_GALRELIA, API_USER_LOGIN_THERMO(API_V1, customer)); }
        public static string GetGalreliaAnalyzersLoginUrl() { return Url(API_ROOT_GALRELIA, API_USER_LOGIN_ANA(API_V1)); }
        public static string GetMelnonexLoadUrl(string projectId) { return Url(API_ROOT, API_USER_LOAD_THERMO(API_V1)); }
        /// <summary>
        /// A true analyzers flag gives the registry path and false gives the thermostats path, both
        /// under API_ROOT_GALRELIA.
        /// </summary>
        public static string GetGalreliaLoadUrl(bool analyzers, string projectId) { return Url(API_ROOT_GALRELIA, analyzers ? API_USER_LOAD_ANA(API_V1) : API_USER_LOAD_THERMO(API_V1)); }
        public static string GetMelnonexEditUrl(string projectId) { return Url(API_ROOT, API_USER_EDIT(API_V1)); }
        public static string GetGalreliaEditUrl(string projectId) { return Url(API_ROOT_GALRELIA, API_USER_EDIT(API_V1)); }
        public static string GetMelnonexRecoverPasswordUrl(string projectId) { return Url(API_ROOT, API_USER_PWD_RECOVERY(API_V1, projectId)); }
        public static string GetGalreliaRecoverPasswordUrl(string customer) { return Url(API_ROOT_GALRELIA, API_USER_PWD_RECOVERY(API_V1, customer)); }
        public static string GetGalreliaRefreshTokenUrl() { return Url(API_ROOT_GALRELIA, API_USER_EXCHANGE_TOKEN(API_V1)); }
        public static string GetGalreliaSetFcmUrl(string projectId) { return Url(API_ROOT_GALRELIA, API_USER_SET_FCM_TOKEN(API_V1)); }
        public static string GetMelnonexGatewayListUrl(string projectId) { return Url(API_ROOT, API_THERMO_LIST(API_V1)); }
        public static string GetGalreliaGatewayListUrl(string projectId) { return Url(API_ROOT_GALRELIA, API_THERMO_LIST(API_V1)); }
        public static string GetMelnonexCreateGatewayUrl(string projectId) { return Url(API_ROOT, API_THERMO_ADD(API_V1)); }
        public static string GetGalreliaCreateGatewayUrl(string projectId) { return Url(API_ROOT_GALRELIA, API_THERMO_ADD(API_V1)); }
        /// <summary>
        /// Both gateway getters hand the work to GatewayUrl and differ only in which root they
        /// pass.
        /// </summary>
        public static string GetMelnonexGatewayUrl(string projectId, string macAddress, byte type, byte number) { return GatewayUrl(API_ROOT, macAddress, type, number); }
        public static string GetGalreliaGatewayUrl(string projectId, string macAddress, byte type, byte number) { return GatewayUrl(API_ROOT_GALRELIA, macAddress, type, number); }

        /// <summary>
        /// Builds the thermostat get path with the MAC address appended, then passes the builder
        /// through ApiUtility.BuildQuery twice. The nameof operators turn the parameter names into
        /// the literals "type" and "number", so renaming either parameter changes the query key
        /// sent. For example, type 2 and number 1 produce the arguments "type=2" and "number=1",
        /// since byte values print in decimal.
        /// </summary>
        static string GatewayUrl(string root, string macAddress, byte type, byte number)
        {
            // The inner call runs first, so the type pair is passed before the number pair. The
            // ToString of the outer call's result becomes the returned string.
            return ApiUtility.BuildQuery(ApiUtility.BuildQuery(new UriBuilder(root) { Path = API_THERMO_GET(API_V1) + macAddress },
                nameof(type) + "=" + type), nameof(number) + "=" + number).ToString();
        }
    }
}

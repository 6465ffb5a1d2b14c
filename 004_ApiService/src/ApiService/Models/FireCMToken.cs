/*
 * Holds the details a device reports about itself: its device token, platform, app version and
 * build, language, a result string and an ID token. Each public property reads and writes its own
 * private field with no checks or defaults. IdToken carries JsonIgnore for both System.Text.Json
 * and Newtonsoft.Json, so neither serializer writes it out or fills it in from JSON.
 */
using MITEVEX.Lang.Core;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ApiService.Models
{
    ///<summary>
    ///'FireCM token'
    ///</summary>
    public class PhoneInfo
    {
        #region 'Private fields declaration'

        private string _fcmToken;

        private string _platform;

        private string _appVersion;

        private string _appBuild;

        /// <summary>
        /// Unless it is set, this holds the zero value of e_Languages.
        /// </summary>
        private e_Languages _deviceLanguage;

        private string _result;

        /// <summary>
        /// Only the property code assigns this, because both JSON serializers skip IdToken.
        /// </summary>
        private string _idToken;

        #endregion

        #region 'Public properties definition'

        /// <summary> 
        /// Device token
        /// </summary>
        public string fcmToken
        {
            // Unset string properties return null, and callers must allow for that.
            get { return _fcmToken; }
            set { _fcmToken = value; }
        }

        /// <summary> 
        /// Platform
        /// </summary>
        public string platform
        {
            get { return _platform; }
            set { _platform = value; }
        }

        /// <summary> 
        /// App version
        /// </summary>
        public string appVersion
        {
            get { return _appVersion; }
            set { _appVersion = value; }
        }

        /// <summary> 
        /// App build version
        /// </summary>
        public string appBuild
        {
            get { return _appBuild; }
            set { _appBuild = value; }
        }

        /// <summary> 
        /// Device language.
        /// </summary>
        public e_Languages deviceLanguage
        {
            get { return _deviceLanguage; }
            set { _deviceLanguage = value; }
        }

        /// <summary> 
        /// Result
        /// </summary>
        public string result
        {
            get { return _result; }
            set { _result = value; }
        }

        /// <summary> 
        /// ID Token
        /// </summary>
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string IdToken
        {
            get { return _idToken; }
            set { _idToken = value; }
        }

        #endregion
    }
}

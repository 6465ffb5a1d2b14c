using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using EVVARIO.Services;
using MITEVEX.Lang.Core;
using MITEVEX.VCom;

namespace EVVARIO.Resources
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [DebuggerNonUserCode]
    [CompilerGenerated]
    internal class Res
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Res()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    ResourceManager temp = new ResourceManager("EVVARIO.Resources.Res", typeof(Res).Assembly);
                    resourceMan = temp;
                }

                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get => resourceCulture;

            set => resourceCulture = value;
        }

        internal static string APP_NAME => ResourceManager.GetString("APP_NAME", resourceCulture);

        internal static string APP_SIGNIN => ResourceManager.GetString("APP_SIGNIN", resourceCulture);

        internal static string APP_TEMPLATE_NAME => ResourceManager.GetString("APP_TEMPLATE_NAME", resourceCulture);
        
        internal static string MAIN_APP_ABOUT => ResourceManager.GetString("ios_TesterAppAbout", resourceCulture);
        
        internal static string MAIN_EXIT => ResourceManager.GetString("ios_TesterAppExit", resourceCulture);

        internal static string MAIN_SETTINGS => ResourceManager.GetString("ios_TesterAppSettings", resourceCulture);
        
        internal static string MAIN_SIGNIN => ResourceManager.GetString("ios_TesterAppSessionConnect", resourceCulture);
        
        internal static string MAIN_SIGNOUT => ResourceManager.GetString("ios_TesterAppSessionDisconnect", resourceCulture);

        internal static string RES_STRING_9 => ResourceManager.GetString("RES_STRING_9", resourceCulture);

        internal static string RES_STRING_10 => ResourceManager.GetString("RES_STRING_10", resourceCulture);
    }

    /// <summary>
    ///     This class is used to translate the analyzer connection status into the local language
    /// </summary>
    public static class TranslateVComStatus
    {
        /// <summary>
        ///     The method returns the local language strings related to a corresponding analyzer connection status
        /// </summary>
        /// <param name="status"> VCom status</param>
        /// <returns>
        ///     The translated text, or the status name when no translation exists
        /// </returns>
        public static string TranslateVCom(this e_VComStatus status)
        {
            switch (status)
            {
                case e_VComStatus.DISCONNECTED:
                    return LanguageManager.Instance[3112];

                case e_VComStatus.DETECTINGLAYER:
                    return LanguageManager.Instance[3113];

                case e_VComStatus.CONNECTING:
                    return LanguageManager.Instance[3115];

                case e_VComStatus.CONNECTED:
                    return LanguageManager.Instance[3116];

                case e_VComStatus.CONFIGURING:
                    return LanguageManager.Instance[3117];

                default:
                    return status.ToString();
            }
        }
    }

    /// <summary>
    ///     This class is used to translate the analyzer session status into the local language
    /// </summary>
    public static class TranslateSessionStage
    {
       
        /// <summary>
        ///     The method returns the local language strings related to a corresponding analyzer session status
        /// </summary>
        /// <param name="stage">
        /// EVVARIO.Services.e_SessionStage </param> 
        /// <returns> 
        ///     The translated text, or the stage name when no translation exists
        /// </returns>
        public static string TranslateSession(this e_SessionStage stage)
        {
            switch (stage)
            {
                case e_SessionStage.PowerOff: return LanguageManager.Instance[3173];
                case e_SessionStage.Idle: return LanguageManager.Instance[3111];
                case e_SessionStage.BootStrap:
                case e_SessionStage.SerialNumber: return LanguageManager.Instance[3115];
                case e_SessionStage.Print: return LanguageManager.Instance[3130] + "...";
                case e_SessionStage.Snap:
                case e_SessionStage.Pinging: return LanguageManager.Instance[3116];
                case e_SessionStage.FatalBlockingError: return LanguageManager.Instance[702];
                default: return stage.ToString();
            }
        }

        /// <summary>
        ///     The method returns the local language strings related to a corresponding analyzer session status
        /// </summary>
        /// <param name="stage">
        /// EVVARIO.Services.e_SessionStage </param>
        /// <returns>
        ///     The translated text, or the stage name when no translation exists
        /// </returns>
        public static string TranslateGlobalSession(this e_SessionStage stage)
        {
            switch (stage)
            {
                case e_SessionStage.PowerOff:
                case e_SessionStage.Idle:
                case e_SessionStage.BootStrap:
                case e_SessionStage.SerialNumber:
                case e_SessionStage.Print:
                    return LanguageManager.Instance[3115];

                case e_SessionStage.Pinging:
                case e_SessionStage.Snap:
                    return LanguageManager.Instance[3116];

                case e_SessionStage.FatalBlockingError:
                    return LanguageManager.Instance[702];

                default:
                    return stage.ToString();
            }
        }
    }
}

using EVVARIO.Interfaces;
using EVVARIO.Services;
using Microsoft.Extensions.Logging;
using MITEVEX.Lang.Core;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace EVVARIO.ViewModels
{
    /// <summary>
    /// The marketing terms the account registration links to: shown as the privacy terms are.
    /// </summary>
    public class MarketingViewModel : PrivacyViewModel
    {
        public MarketingViewModel(ILoggerFactory logP, IUtilInfo util, IMvxNavigationService navigation, IMvxMessenger messenger, IPrefService prefs, IUIDialog dialog, IVComService vcomService)
            : base(logP, util, navigation, messenger, prefs, dialog, vcomService)
        {
        }

        /// <summary>
        /// The marketing text, next to the privacy one.
        /// </summary>
        protected override string Text => LanguageManager.Instance[3175, true];
    }
}

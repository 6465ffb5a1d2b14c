using EVVARIO.Interfaces;
using EVVARIO.Services;
using Microsoft.Extensions.Logging;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace EVVARIO.ViewModels
{
    /// <summary>
    /// The privacy terms the account registration links to: the text around its link, and the link itself.
    /// </summary>
    public class PrivacyViewModel : BaseContentViewModel
    {
        public PrivacyViewModel(ILoggerFactory logP, IUtilInfo util, IMvxNavigationService navigation, IMvxMessenger messenger, IPrefService prefs, IUIDialog dialog, IVComService vcomService)
            : base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
        {
            FooterVisibled = true;
        }

        /// <summary>
        /// The text shown (with its link).
        /// </summary>
        protected virtual string Text => LanguageManager.Instance[3174, true];

        public string TextBefore => Text.Delinker(before: true);

        public string TextLink => Text.Delinker(link: true);

        public string TextUrl => Text.Delinker(url: true);

        public string TextAfter => Text.Delinker(after: true);

        public IMvxCommand LinkClickCommand => new MvxCommand(() => _Dialog.OpenBrowserAsync(TextUrl));
    }
}

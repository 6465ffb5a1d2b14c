/*
 * Design-time view model for the user registration form. Plain backing fields hold the form
 * entries, while some flags are pinned: logged in and remember-me always read true, and saving
 * always reads false. Display texts are fetched from the language manager by numeric key. The save
 * button text picks its key from edit mode, and the privacy and marketing texts each split one
 * localized string into before, link and after parts through Utility.Delinker.
 */
using SYBENO;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;

namespace SYBENO.DesignData
{
    public class UserRegisterViewModelDD : BaseViewModelDD
    {
        bool editMode;
        string email;
        string password;
        string passwordAgain;
        string company;
        string piva;
        string phone;
        bool privacy;
        bool commercial;

        #region Constructor
        public UserRegisterViewModelDD() { }
        #endregion

        #region UI Bindings
        /// <summary>
        /// The setter ignores its value, so any binding always reads true.
        /// </summary>
        public bool LoggedIn { get => true; set { } }
        public string HeaderText => LanguageManager.Instance[3150, false];
        public bool EditMode { get => editMode; set => editMode = value; }
        public string UserEmail { get => email; set => email = value; }
        public string UserPassword { get => password; set => password = value; }
        public string UserPasswordAgain { get => passwordAgain; set => passwordAgain = value; }
        public string UserCompany { get => company; set => company = value; }
        public string UserVAT { get => piva; set => piva = value; }
        public string UserPhone { get => phone; set => phone = value; }
        public bool UserPrivacy { get => privacy; set => privacy = value; }
        public bool UserCommercial { get => commercial; set => commercial = value; }
        public bool RememberMe { get => true; set { } }
        /// <summary>
        /// Getter only, so a binding can read this flag but never change it.
        /// </summary>
        public bool Saving { get => false; }
        /// <summary>
        /// Computed again on every read, so it follows the current EditMode: key 47 when editing,
        /// 3151 otherwise.
        /// </summary>
        public string SaveButtonText => EditMode ? LanguageManager.Instance[47, false] : LanguageManager.Instance[3151, false];
        /// <summary>
        /// Each of the three parts fetches key 3156 again and passes a single named flag to
        /// Delinker to choose the piece it returns.
        /// </summary>
        public string PrivacyTextBefore => Utility.Delinker(LanguageManager.Instance[3156, true], before: true);
        public string PrivacyTextLink => Utility.Delinker(LanguageManager.Instance[3156, true], link: true);
        public string PrivacyTextAfter => Utility.Delinker(LanguageManager.Instance[3156, true], after: true);
        /// <summary>
        /// Same split as the privacy text, done on key 3157.
        /// </summary>
        public string MarketingTextBefore => Utility.Delinker(LanguageManager.Instance[3157, true], before: true);
        public string MarketingTextLink => Utility.Delinker(LanguageManager.Instance[3157, true], link: true);
        public string MarketingTextAfter => Utility.Delinker(LanguageManager.Instance[3157, true], after: true);
        #endregion
    }
}

/*
 * Holds shared localized constants and text lookups that depend on the dealer. The fixed values
 * and the custom translation table are read from TranslRes once, when the class is first
 * initialized. The descriptor properties and the burner methods instead query
 * LanguageManager.Instance on every call, so they follow whichever language is current.
 * CompanyAddress overrides some address lines for certain dealer values and otherwise falls back
 * to the custom table, which Language also writes over every string table it loads.
 */
using MITEVEX.Lang.Res;
using System.Collections.Generic;

namespace MITEVEX.Lang.Core
{
    public partial class LangConsts
    {


        #region Properties Statiche

        //Valore di default
        public readonly static string DEFAULT_VALUE = TranslRes.DefaultValue;

        //Valore di default ridotto
        public readonly static string DEFAULT_VALUE_SMALL = TranslRes.DefaultValueSmall;

        //Valore per i campi nn disponibili
        public readonly static string NA_VALUE = TranslRes.Na;

        //Regex che consentono di identificare un indirizzo mail valido
        public const string EMAIL_REGEX = "^([\\w\\.\\-]+)@([\\w\\-]+)((\\.(\\w){2,63})+)$";

        //Identitificativi traduzioni con valori custom
        public readonly static Dictionary<int, string> HshCustomTranslations = new Dictionary<int, string>
        {
            { 1, TranslRes.LblPIVAEAN },
            { 4, TranslRes.LblPIVAEAN },
            { 3000, TranslRes.CompanyAddress1 },
            { 3001, TranslRes.CompanyAddress2 },
            { 3002, TranslRes.CompanyAddress3 },
            { 3003, TranslRes.CompanyAddress4 },
            { 3004, TranslRes.CompanyAddress5 },
            { 3005, TranslRes.CompanyAddress6 },
            { 3006, TranslRes.CompanyAddress7 },
            { 3007, TranslRes.CompanyAddress8 },
            { 3008, TranslRes.CompanyAddress9 },
        };

        //Pagina con la gdpr
        public const string URL_PRIVACY_GDPR = "https://vendor.example/gdpr-app";

        //Pagina con privacy policy
        public const string URL_PRIVACY_POLICY = "https://vendor.example/privacy-app-smart";

        //E-Mail privacy intedopm.
        public const string EMAIL_PRIVACY = "privacy@vendor.example";

        //E-Mail customer care ditp.
        public const string EMAIL_CUSTOMER_CARE = "customer.care@vendor.example";

        #endregion


        #region Properties Statiche Descrittori

        //Restituisce il dato che descrive il nome
        public static string Name
        {
            // Evaluated on every read rather than cached, so the text follows the language
            // currently held by LanguageManager.Instance; NameMobile resolves the same id 535.
            get { return LanguageManager.Instance[535, false]; }
        }

        //Restituisce il dato che descrive il nome x Mobile
        public static string NameMobile
        {
            get { return LanguageManager.Instance[535, false]; }
        }

        //Restituisce il dato che descrive il cognome
        public static string Surname
        {
            // Surname and SurnameMobile both resolve id 3133, so the two currently always return
            // the same text.
            get { return LanguageManager.Instance[3133, false]; }
        }

        //Restituisce il dato che descrive il cognome Mobile
        public static string SurnameMobile
        {
            get { return LanguageManager.Instance[3133, false]; }
        }

        #endregion


        //Ritorna il dato del dealer
        public static string CompanyAddress(int index, byte? dealerEnum)
        {
            // Only indices 3000 to 3004 have dealer overrides. A null dealerEnum matches none of
            // the lifted byte comparisons, so it always reaches the table lookup at the end.
            switch (index)
            {
                case 3000:
                    if (dealerEnum == (byte)e_DBDealer.Welvirio || dealerEnum == (byte)e_DBDealer.Qualetix)
                        return "";
                    else if (dealerEnum == (byte)e_DBDealer.Local)
                        return "";
                    // Any dealer value other than the ones tested leaves the switch and falls
                    // through to the custom table.
                    break;
                case 3001:
                    if (dealerEnum == (byte)e_DBDealer.Welvirio || dealerEnum == (byte)e_DBDealer.Qualetix)
                        return "";
                    else if (dealerEnum == (byte)e_DBDealer.Local)
                        return "";
                    break;
                case 3002:
                    if (dealerEnum == (byte)e_DBDealer.Welvirio || dealerEnum == (byte)e_DBDealer.Qualetix)
                        return "";
                    else if (dealerEnum == (byte)e_DBDealer.Local)
                        return "";
                    break;
                case 3003:
                    if (dealerEnum == (byte)e_DBDealer.Welvirio || dealerEnum == (byte)e_DBDealer.Qualetix)
                        return "";
                    else if (dealerEnum == (byte)e_DBDealer.Local)
                        return "";
                    break;
                case 3004:
                    // Index 3004 is the only case that returns non-empty text for the first dealer
                    // pair; Local still gets an empty string here.
                    if (dealerEnum == (byte)e_DBDealer.Welvirio || dealerEnum == (byte)e_DBDealer.Qualetix)
                        return "Corporación Europa 2000 B.V. Burgemeester Stramanweg 301, 3541 AM Utrecht";
                    else if (dealerEnum == (byte)e_DBDealer.Local)
                        return "";
                    break;
            }

            // The Dictionary indexer throws KeyNotFoundException for any index not in the table,
            // meaning anything other than 1, 4 and 3000 to 3008. Example: CompanyAddress(3006,
            // null) skips the switch cases and returns TranslRes.CompanyAddress7.
            return HshCustomTranslations[index];
        }

        public static string Burner(byte? dealerEnum)
        {
            // The first dealer pair gets translation 3337; every other value, including null, gets
            // 263.
            return dealerEnum == (byte)e_DBDealer.Welvirio || dealerEnum == (byte)e_DBDealer.Qualetix ? LanguageManager.Instance[3337, false] : LanguageManager.Instance[263, false];
        }

        public static string BurnerAddress(byte? dealerEnum)
        {
            // Uses the same dealer test as Burner, choosing id 3369 for the pair and 270
            // otherwise.
            return dealerEnum == (byte)e_DBDealer.Welvirio || dealerEnum == (byte)e_DBDealer.Qualetix ? LanguageManager.Instance[3369, false] : LanguageManager.Instance[270, false];
        }
    }
}

/*
 * Represents one UI language: its culture, display name, flag image path and bytes, and a table of
 * numbered translation strings. The constructor maps each e_Languages value to a resource name, an
 * image file name and a culture code, then passes them to _Init. _Init parses that resource's text
 * into the table that maps ids to strings and then writes LangConsts.HshCustomTranslations over
 * it. After construction the table is only read, through StringExists and FindString.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using MITEVEX.Lang.Res;

namespace MITEVEX.Lang.Core
{
    public class Language
    {
        #region Attributi di Classe

        /// <summary>
        /// Maps a translation id to its text; it is filled only by _Init and nothing in this class
        /// writes to it afterwards.
        /// </summary>
        private Dictionary<Int32, String> _LanguageStrings;
        /// <summary>
        /// Created from the culture code passed to _Init; the ISO code properties are derived from
        /// it.
        /// </summary>
        private CultureInfo _CultureInfo;

        #endregion

        #region Properties

        /// <summary>
        /// ID, Description and Image are assigned only in _Init.
        /// </summary>
        public e_Languages ID { get; private set; }
        public String Description { get; private set; }
        public String Image { get; private set; }
        internal CultureInfo CultureInfo { get { return _CultureInfo; } }
        /// <summary>
        /// For "pt-BR", ISOCodeComplete gives "pt-BR" and ISOCodeShort gives "pt".
        /// </summary>
        public String ISOCodeComplete { get { return _CultureInfo.Name; } }
        public String ISOCodeShort { get { return _CultureInfo.TwoLetterISOLanguageName; } }

        //Byte rappresentanti la bandiera
        public Byte[] Flag { get; private set; }

        #endregion

        #region Init

        /// <summary>
        /// Costruttore
        /// </summary>
        /// <param name="lang">Lingua da caricare</param>
        public Language(e_Languages lang)
        {
            // Each case uses one resource name twice: as the key of the string table that _Init
            // parses, and through GetString as the display description.
            switch (lang)
            {
                case e_Languages.Brasileiro:
                    _Init(nameof(TranslRes.Brasileiro), e_Languages.Brasileiro, TranslRes.ResourceManager.GetString(nameof(TranslRes.Brasileiro)), "Brasileiro.png", "pt-BR");
                    break;

                case e_Languages.Català:
                    _Init(nameof(TranslRes.Català), e_Languages.Català, TranslRes.ResourceManager.GetString(nameof(TranslRes.Català)), "Català.png", "ca-ES");
                    break;

                case e_Languages.Deutsch:
                    _Init(nameof(TranslRes.Deutsch), e_Languages.Deutsch, TranslRes.ResourceManager.GetString(nameof(TranslRes.Deutsch)), "Deutsch.png", "de-DE");
                    break;

                case e_Languages.English:
                    _Init(nameof(TranslRes.English), e_Languages.English, TranslRes.ResourceManager.GetString(nameof(TranslRes.English)), "English.png", "en-US");
                    break;

                case e_Languages.Español:
                    _Init(nameof(TranslRes.Español), e_Languages.Español, TranslRes.ResourceManager.GetString(nameof(TranslRes.Español)), "Español.png", "es-ES");
                    break;

                case e_Languages.Français:
                    _Init(nameof(TranslRes.Français), e_Languages.Français, TranslRes.ResourceManager.GetString(nameof(TranslRes.Français)), "Français.png", "fr-FR");
                    break;

                case e_Languages.Galego:
                    _Init(nameof(TranslRes.Galego), e_Languages.Galego, TranslRes.ResourceManager.GetString(nameof(TranslRes.Galego)), "Galego.png", "gl-ES");
                    break;

                case e_Languages.Italiano:
                    _Init(nameof(TranslRes.Italiano), e_Languages.Italiano, TranslRes.ResourceManager.GetString(nameof(TranslRes.Italiano)), "Italiano.png", "it-IT");
                    break;

                case e_Languages.Nederlands:
                    _Init(nameof(TranslRes.Nederlands), e_Languages.Nederlands, TranslRes.ResourceManager.GetString(nameof(TranslRes.Nederlands)), "Nederlands.png", "nl-NL");
                    break;

                case e_Languages.Polski:
                    _Init(nameof(TranslRes.Polski), e_Languages.Polski, TranslRes.ResourceManager.GetString(nameof(TranslRes.Polski)), "Polski.png", "pl-PL");
                    break;

                case e_Languages.Русский:
                    _Init(nameof(TranslRes.Русский), e_Languages.Русский, TranslRes.ResourceManager.GetString(nameof(TranslRes.Русский)), "Русский.png", "ru-RU");
                    break;

                case e_Languages.Čeština:
                    _Init(nameof(TranslRes.Čeština), e_Languages.Čeština, TranslRes.ResourceManager.GetString(nameof(TranslRes.Čeština)), "Čeština.png", "cs-CZ");
                    break;

                case e_Languages.Hrvatski:
                    _Init(nameof(TranslRes.Hrvatski), e_Languages.Hrvatski, TranslRes.ResourceManager.GetString(nameof(TranslRes.Hrvatski)), "Hrvatski.png", "hr-HR");
                    break;

                case e_Languages.Slovenský:
                    _Init(nameof(TranslRes.Slovenský), e_Languages.Slovenský, TranslRes.ResourceManager.GetString(nameof(TranslRes.Slovenský)), "Slovenský.png", "sk-SK");
                    break;

                case e_Languages.Türkçe:
                    _Init(nameof(TranslRes.Türkçe), e_Languages.Türkçe, TranslRes.ResourceManager.GetString(nameof(TranslRes.Türkçe)), "Türkçe.png", "tr-TR");
                    break;

                case e_Languages.Українська:
                    _Init(nameof(TranslRes.Українська), e_Languages.Українська, TranslRes.ResourceManager.GetString(nameof(TranslRes.Українська)), "Українська.png", "uk-UA");
                    break;

                // An enum value without a case here throws, so a new language needs its own case
                // and matching resources.
                default:
                    throw new NotImplementedException("Language undefined: " + lang.ToString()) { };
            }
        }

        /// <summary>
        /// Init
        /// </summary>
        private void _Init(String initLstString, e_Languages lang, String description, String image, String culture)
        {
            ID = lang;
            Description = description;
            // Built by plain concatenation: for example, "Deutsch.png" becomes ApplicationPath +
            // "\Resource\img\Languages\Deutsch.png". The file's existence is not checked here.
            Image = LanguageManager.ApplicationPath + @"\Resource\img\Languages\" + image;
            // An unknown culture name throws CultureNotFoundException, and the constructor fails
            // with it.
            _CultureInfo = new CultureInfo(culture);

            //Prendo la lista delle stringhe del dizionario
            _LanguageStrings = new Dictionary<Int32, string>();
            // The resource text is split on both '\r' and '\n' with empty entries dropped, so CRLF
            // line endings produce no blank lines. If the resource is missing, GetString returns
            // null and Split throws.
            String[] lstString = TranslRes.ResourceManager.GetString(initLstString, TranslRes.Culture).Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            _LanguageStrings.Clear();

            foreach (string s in lstString)
            {
                String str = s;

                // Lines whose trimmed text starts with # are treated as comments.
                if (str.Trim().StartsWith("#")) continue;

                // The id ends at the first space. A line with no space, or one that begins with a
                // space, gives a prefix that fails to parse, and that line is skipped silently.
                Int32 indexOfSeparator = str.IndexOf(' ');
                Int32 strID;
                if (indexOfSeparator < 0 || !Int32.TryParse(str.Substring(0, indexOfSeparator), out strID)) continue;
                // Example: "535 Nome " gives id 535 and value "Nome". The value is trimmed, so any
                // spacing after the first space is not kept.
                String strValue = str.Substring(indexOfSeparator + 1, str.Length - indexOfSeparator - 1).Trim();
                // Add throws ArgumentException if an id appears twice in the resource, which
                // aborts construction.
                _LanguageStrings.Add(strID, strValue);
            }

            //Carico la bandiera
            Flag = TranslRes.ResourceManager.GetObject(Path.GetFileNameWithoutExtension(image)) as Byte[];

            //Inserisco le traduzioni custom successivamente, cosi se vengono riscritte hanno priorità sulle traduzioni di default
            foreach (Int32 customStringsID in LangConsts.HshCustomTranslations.Keys)
                _LanguageStrings[customStringsID] = LangConsts.HshCustomTranslations[customStringsID];
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// True se esiste una traduzione
        /// </summary>
        /// <param name="id">Identificativo della traduzione</param>
        internal Boolean StringExists(Int32 id)
        {
            // Lets callers tell a real entry apart from the placeholder text that FindString
            // returns.
            return _LanguageStrings.ContainsKey(id);
        }

        /// <summary>
        /// Restictuisce una traduzione della lingua corrente
        /// </summary>
        internal String FindString(Int32 id)
        {
            // A missing id never yields null: if id 9999 is absent, the result is
            // "ToTranslate-9999".
            if (_LanguageStrings.ContainsKey(id))
                return _LanguageStrings[id];

            return "ToTranslate-" + id.ToString();
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MITEVEX.Lang.Core
{
    /// <summary>
    /// The current language of the app: its string table, its culture and the list it was chosen from.
    /// </summary>
    public partial class LanguageManager
    {
        private static readonly Lazy<LanguageManager> _Instance = new Lazy<LanguageManager>(() => new LanguageManager());

        public static LanguageManager Instance => _Instance.Value;

        /// <summary>
        /// Folder of the running program (language flags and other resources are under it).
        /// </summary>
        public static string ApplicationPath => AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');

        public List<Language> Languages { get; private set; } = new List<Language>();
        public Language Current { get; private set; }
        public CultureInfo Culture { get; private set; } = CultureInfo.CurrentCulture;
        public string CustomPath { get; private set; }

        public string DecimalSeparator => Culture.NumberFormat.NumberDecimalSeparator;
        public string ISOCodeShort => Current?.ISOCodeShort.ToUpperInvariant();

        private LanguageManager() { }

        /// <summary>
        /// Chooses the language of <paramref name="iso"/> ("it-IT", or "it") among <paramref name="languages"/>;
        /// the first of the list when none matches.
        /// </summary>
        public void Init(string iso, List<Language> languages, string customPath)
        {
            Languages = languages ?? new List<Language>();
            CustomPath = customPath;
            var shortIso = (iso ?? string.Empty).Split('-')[0];
            Current = Languages.FirstOrDefault(l => string.Equals(l.ISOCodeComplete, iso, StringComparison.OrdinalIgnoreCase))
                ?? Languages.FirstOrDefault(l => string.Equals(l.ISOCodeShort, shortIso, StringComparison.OrdinalIgnoreCase))
                ?? Languages.FirstOrDefault();
            Culture = Current?.CultureInfo ?? CultureInfo.CurrentCulture;
        }

        public string this[int id] => Current == null ? "ToTranslate-" + id : Current.FindString(id);

        public string this[int id, bool upper] => upper ? this[id].ToUpper(Culture) : this[id];

        /// <summary>
        /// The string of a numeric key ("1100"); any other key is a label that stands as it is.
        /// </summary>
        public string GetTranslation(string key)
        {
            return int.TryParse(key, NumberStyles.Integer, CultureInfo.InvariantCulture, out var id) ? this[id] : key;
        }
    }
}

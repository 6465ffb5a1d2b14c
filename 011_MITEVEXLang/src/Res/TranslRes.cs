/*
 * Reads named strings from the embedded TranslRes resource through one shared ResourceManager.
 * Each property passes its own member name, via nameof, as the resource key and the shared Culture
 * as the culture to look up. Nothing is cached in the properties, so every read goes back to the
 * ResourceManager. A change to Culture therefore shows in the very next read of any property.
 */
using System.Globalization;
using System.Resources;

namespace MITEVEX.Lang.Res
{
    /// <summary>
    /// The strings of TranslRes.resx: one string table per language ("ID text" lines) and the fixed
    /// texts of LangConsts.
    /// </summary>
    internal static class TranslRes
    {
        /// <summary>
        /// The base name must be the namespace-qualified name of the embedded resx; if no resource
        /// set of that name is found, GetString throws MissingManifestResourceException. The
        /// manager is built once, on first use of the class, and reused by every property.
        /// </summary>
        internal static ResourceManager ResourceManager { get; } = new ResourceManager("MITEVEX.Lang.Res.TranslRes", typeof(TranslRes).Assembly);

        /// <summary>
        /// Static and shared by all readers on all threads, so setting it switches the language of
        /// every later lookup; left null, the ResourceManager uses the current UI culture of the
        /// thread.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// Because the key comes from nameof, renaming a property also renames its key. The read
        /// then gives null unless the resx has an entry under the new name.
        /// </summary>
        internal static string DefaultValue => ResourceManager.GetString(nameof(DefaultValue), Culture);
        internal static string DefaultValueSmall => ResourceManager.GetString(nameof(DefaultValueSmall), Culture);
        internal static string Na => ResourceManager.GetString(nameof(Na), Culture);
        internal static string LblPIVAEAN => ResourceManager.GetString(nameof(LblPIVAEAN), Culture);
        internal static string CompanyAddress1 => ResourceManager.GetString(nameof(CompanyAddress1), Culture);
        internal static string CompanyAddress2 => ResourceManager.GetString(nameof(CompanyAddress2), Culture);
        internal static string CompanyAddress3 => ResourceManager.GetString(nameof(CompanyAddress3), Culture);
        internal static string CompanyAddress4 => ResourceManager.GetString(nameof(CompanyAddress4), Culture);
        internal static string CompanyAddress5 => ResourceManager.GetString(nameof(CompanyAddress5), Culture);
        internal static string CompanyAddress6 => ResourceManager.GetString(nameof(CompanyAddress6), Culture);
        internal static string CompanyAddress7 => ResourceManager.GetString(nameof(CompanyAddress7), Culture);
        internal static string CompanyAddress8 => ResourceManager.GetString(nameof(CompanyAddress8), Culture);
        internal static string CompanyAddress9 => ResourceManager.GetString(nameof(CompanyAddress9), Culture);
        /// <summary>
        /// These sixteen names match the sixteen named languages of e_Languages, in the same order,
        /// so a language's name can serve as a key here. Non-Latin and accented names such as
        /// Русский or Čeština are valid identifiers and keys as they stand.
        /// </summary>
        internal static string Brasileiro => ResourceManager.GetString(nameof(Brasileiro), Culture);
        internal static string Català => ResourceManager.GetString(nameof(Català), Culture);
        internal static string Deutsch => ResourceManager.GetString(nameof(Deutsch), Culture);
        internal static string English => ResourceManager.GetString(nameof(English), Culture);
        internal static string Español => ResourceManager.GetString(nameof(Español), Culture);
        internal static string Français => ResourceManager.GetString(nameof(Français), Culture);
        internal static string Galego => ResourceManager.GetString(nameof(Galego), Culture);
        internal static string Italiano => ResourceManager.GetString(nameof(Italiano), Culture);
        internal static string Nederlands => ResourceManager.GetString(nameof(Nederlands), Culture);
        internal static string Polski => ResourceManager.GetString(nameof(Polski), Culture);
        internal static string Русский => ResourceManager.GetString(nameof(Русский), Culture);
        internal static string Čeština => ResourceManager.GetString(nameof(Čeština), Culture);
        internal static string Hrvatski => ResourceManager.GetString(nameof(Hrvatski), Culture);
        internal static string Slovenský => ResourceManager.GetString(nameof(Slovenský), Culture);
        internal static string Türkçe => ResourceManager.GetString(nameof(Türkçe), Culture);
        internal static string Українська => ResourceManager.GetString(nameof(Українська), Culture);
    }
}

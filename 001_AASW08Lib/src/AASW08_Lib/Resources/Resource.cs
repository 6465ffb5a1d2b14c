/*
 * Holds compile-time string constants for the XML report creator: format patterns, XML version and
 * encoding values, element and attribute names, log formats, separators and category names.
 * Several constants carry the same value under different names. Because they are const, each value
 * is copied into the code that uses it when that code is built.
 */
namespace AASW08_Lib.Resources.Lang
{
    /// <summary>
    /// Strings of the XML report creator (its resource file was not shipped): XML names, file name parts, log texts.
    /// The E00-E04 strings name XML elements and are also the log format of the matching failure.
    /// </summary>
    internal static class Resource
    {
        /// <summary>
        /// The pattern gives fourteen digits with the year first and seconds last. Names built with
        /// it sort by time when compared as plain text.
        /// </summary>
        internal const string CM_YYYYMMDDHHMMSS = "yyyyMMddHHmmss";
        /// <summary>
        /// CF00 and CF01 put the time before a two-digit day, month and year. Text built with them
        /// does not sort by date.
        /// </summary>
        internal const string RC_XML_CF00 = "HHmmss_ddMMyy";
        internal const string RC_XML_CF01 = "HHmmss_ddMMyy";

        /// <summary>
        /// If passed as the version to XmlDocument.CreateXmlDeclaration, these must stay "1.0", the
        /// only version that method accepts. Any other value makes it throw ArgumentException.
        /// </summary>
        internal const string RC_XML_CI00 = "1.0";
        internal const string RC_XML_CI01 = "1.0";
        internal const string RC_XML_CI02 = "1.0";
        internal const string RC_XML_UTF8 = "utf-8";
        internal const string RC_XML_UTF8000 = "utf-8";
        internal const string RC_XML_UTF8001 = "utf-8";

        internal const string RC_XML_E00 = "Data";
        internal const string RC_XML_E01 = "Report";
        internal const string RC_XML_E02 = "Report";
        internal const string RC_XML_E03 = "Data";
        internal const string RC_XML_E04 = "Report";
        internal const string RC_XML_E05 = "Unable to save the QR report as XML file.";

        internal const string RC_XML_ATT0 = "source";
        internal const string RC_XML_ATT00 = "source";
        internal const string RC_XML_ATT1 = "index";
        internal const string RC_XML_ATT2 = "source";

        /// <summary>
        /// {0} and {1} are composite-format slots for string.Format. A call that passes only one
        /// argument throws FormatException.
        /// </summary>
        internal const string RC_XML_I00 = "{0} report(s) to save as XML file {1}.";
        internal const string RC_XML_I02 = "{0} report(s) to save as XML files {1}.";

        internal const string RC_XML_U00 = "_";
        internal const string RC_XML_U01 = "_";
        internal const string RC_XML_U02 = "_";
        /// <summary>
        /// Unlike U00 to U02, these two separators carry a trailing space after the colon.
        /// </summary>
        internal const string RC_XML_U03 = ": ";
        internal const string RC_XML_U04 = ": ";

        internal const string RC_XML_N03 = "Export_XML";
        internal const string RC_XML_Cat00 = "Export_XML_Qr";
        internal const string RC_XML_Cat01 = "Export_XML_E";

        internal const string RC_XML_DOLLAR = "$";
        internal const string RC_XML_ACCENTUE = "'";
        internal const string RC_XML_ACCENTUE2 = "é";
        internal const string RC_XML_E = "e";
        internal const string RC_XML_ESPACE = " ";
        internal const string RC_XML_TIRET = "-";
    }
}

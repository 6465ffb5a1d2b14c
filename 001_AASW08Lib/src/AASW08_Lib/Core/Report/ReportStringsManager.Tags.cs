/*
 * Declares the string keys of report rows as public static readonly fields on the partial
 * ReportStringsManager. It also holds two private character-replacement tables, one suffixed
 * Mobile and one Win. Each tag's value is its field name without the TAG_ prefix, so the field can
 * be found from the string and the string from the field. No code runs here. The fields are set by
 * the class's static initialization, which happens before any of its static fields is first read.
 */
namespace AASW08_Lib.Core.Report
{
	/// <summary>
	/// Tags of the report rows that the family string managers and the report managers name beside the ones of
	/// ReportStringsManager.cs. A tag names a row of the report matrices and the element of the row in the XML files.
	/// </summary>
	public abstract partial class ReportStringsManager
	{
		// Characters a report font may lack, and their plain replacement: row 0 the character, row 1 the replacement.
		private static readonly string[,] _REDUCED_CHARACTERSMobile = { { "²", "³", "µ", "°" }, { "2", "3", "u", "o" } };
		/// <summary>
		/// This table keeps only the ² and ³ pairs of the Mobile table, so µ and ° have no
		/// replacement in it. Both tables put each character and its replacement in the same column
		/// index.
		/// </summary>
		private static readonly string[,] _REDUCED_CHARACTERSWin = { { "²", "³" }, { "2", "3" } };

		/// <summary>
		/// These are static readonly rather than const, so other assemblies read the values at run
		/// time. They see a changed value without being rebuilt, but they cannot use these fields
		/// in switch case labels or attribute arguments. Each value starts with a capital letter
		/// and holds only capitals, digits and underscores. None contains "_x", so
		/// XmlConvert.EncodeLocalName in XMLReport.GetNodeData returns it unchanged as an element
		/// name.
		/// </summary>
		public static readonly string TAG_AIR_DENSITY = "AIR_DENSITY";
		public static readonly string TAG_ALTITUDE = "ALTITUDE";
		public static readonly string TAG_COMAIR = "COMAIR";
		public static readonly string TAG_CO_AUTO = "CO_AUTO";
		public static readonly string TAG_CO_AUTO_REFO2 = "CO_AUTO_REFO2";
		public static readonly string TAG_CO_EXTERNAL = "CO_EXTERNAL";
		public static readonly string TAG_DENSITY = "DENSITY";
		public static readonly string TAG_DIAMETER = "DIAMETER";
		public static readonly string TAG_FTP = "FTP";
		public static readonly string TAG_FUEL_TYPE = "FUEL_TYPE";
		/// <summary>
		/// The GAS_n, GAS_n_PPM, GAS_n_REF and GAS_n_REF_PPM tags repeat the same four suffixes for
		/// n = 1 to 6. Each string is its own key, so GAS_1 and GAS_1_PPM name separate rows.
		/// </summary>
		public static readonly string TAG_GAS_1 = "GAS_1";
		public static readonly string TAG_GAS_1_PPM = "GAS_1_PPM";
		public static readonly string TAG_GAS_1_REF = "GAS_1_REF";
		public static readonly string TAG_GAS_1_REF_PPM = "GAS_1_REF_PPM";
		public static readonly string TAG_GAS_2 = "GAS_2";
		public static readonly string TAG_GAS_2_PPM = "GAS_2_PPM";
		public static readonly string TAG_GAS_2_REF = "GAS_2_REF";
		public static readonly string TAG_GAS_2_REF_PPM = "GAS_2_REF_PPM";
		public static readonly string TAG_GAS_3 = "GAS_3";
		public static readonly string TAG_GAS_3_PPM = "GAS_3_PPM";
		public static readonly string TAG_GAS_3_REF = "GAS_3_REF";
		public static readonly string TAG_GAS_3_REF_PPM = "GAS_3_REF_PPM";
		public static readonly string TAG_GAS_4 = "GAS_4";
		public static readonly string TAG_GAS_4_PPM = "GAS_4_PPM";
		public static readonly string TAG_GAS_4_REF = "GAS_4_REF";
		public static readonly string TAG_GAS_4_REF_PPM = "GAS_4_REF_PPM";
		public static readonly string TAG_GAS_5 = "GAS_5";
		public static readonly string TAG_GAS_5_PPM = "GAS_5_PPM";
		public static readonly string TAG_GAS_5_REF = "GAS_5_REF";
		public static readonly string TAG_GAS_5_REF_PPM = "GAS_5_REF_PPM";
		public static readonly string TAG_GAS_6 = "GAS_6";
		public static readonly string TAG_GAS_6_PPM = "GAS_6_PPM";
		public static readonly string TAG_GAS_6_REF = "GAS_6_REF";
		public static readonly string TAG_GAS_6_REF_PPM = "GAS_6_REF_PPM";
		public static readonly string TAG_H2O = "H2O";
		public static readonly string TAG_I_ION = "I_ION";
		public static readonly string TAG_KPITOT = "KPITOT";
		public static readonly string TAG_NOTE = "NOTE";
		public static readonly string TAG_NOX_REF_SNIFFING = "NOX_REF_SNIFFING";
		public static readonly string TAG_NOX_SNIFFING = "NOX_SNIFFING";
		/// <summary>
		/// P, P1, P2, PGAS, PI and P_GAS are all distinct strings. PGAS and P_GAS differ only by
		/// the underscore, so swapping one for the other addresses another row and another XML
		/// element.
		/// </summary>
		public static readonly string TAG_P = "P";
		public static readonly string TAG_P1 = "P1";
		public static readonly string TAG_P2 = "P2";
		public static readonly string TAG_PGAS = "PGAS";
		public static readonly string TAG_PI = "PI";
		/// <summary>
		/// PITOT, KPITOT, PITOT_K and T_PITOT share no value. A lookup by one of them never finds
		/// the row of another.
		/// </summary>
		public static readonly string TAG_PITOT = "PITOT";
		public static readonly string TAG_PITOT_GAS_TYPE = "PITOT_GAS_TYPE";
		public static readonly string TAG_PITOT_K = "PITOT_K";
		public static readonly string TAG_PLANT_VOLUME = "PLANT_VOLUME";
		public static readonly string TAG_P_APERTURAIR = "P_APERTURAIR";
		public static readonly string TAG_P_GAS = "P_GAS";
		public static readonly string TAG_P_GAS_SNIFFING = "P_GAS_SNIFFING";
		public static readonly string TAG_SMOKE_1 = "SMOKE_1";
		public static readonly string TAG_THERMAL_POWER = "THERMAL_POWER";
		/// <summary>
		/// The TIGHTNESS_ and TIGHT_ prefixes form two separate groups of keys. TIGHTNESS_PLANT and
		/// TIGHT_PLANT are different strings and name different rows.
		/// </summary>
		public static readonly string TAG_TIGHTNESS_BINDING = "TIGHTNESS_BINDING";
		public static readonly string TAG_TIGHTNESS_BINDING_LIMIT = "TIGHTNESS_BINDING_LIMIT";
		public static readonly string TAG_TIGHTNESS_DESCRIPTION = "TIGHTNESS_DESCRIPTION";
		public static readonly string TAG_TIGHTNESS_GAS_1 = "TIGHTNESS_GAS_1";
		public static readonly string TAG_TIGHTNESS_OUTCOME = "TIGHTNESS_OUTCOME";
		public static readonly string TAG_TIGHTNESS_PLANT = "TIGHTNESS_PLANT";
		public static readonly string TAG_TIGHTNESS_REFERENCE_GAS = "TIGHTNESS_REFERENCE_GAS";
		public static readonly string TAG_TIGHT_DP = "TIGHT_DP";
		public static readonly string TAG_TIGHT_GAS_COMB = "TIGHT_GAS_COMB";
		public static readonly string TAG_TIGHT_GAS_TEST = "TIGHT_GAS_TEST";
		public static readonly string TAG_TIGHT_ISO = "TIGHT_ISO";
		public static readonly string TAG_TIGHT_P1 = "TIGHT_P1";
		public static readonly string TAG_TIGHT_P2 = "TIGHT_P2";
		/// <summary>
		/// The _ADJ tag is a key of its own, not derived from the tag above. Code that wants both
		/// rows must name both.
		/// </summary>
		public static readonly string TAG_TIGHT_PERDITA_MISURATA = "TIGHT_PERDITA_MISURATA";
		public static readonly string TAG_TIGHT_PERDITA_MISURATA_ADJ = "TIGHT_PERDITA_MISURATA_ADJ";
		public static readonly string TAG_TIGHT_PLANT = "TIGHT_PLANT";
		public static readonly string TAG_TIGHT_Q = "TIGHT_Q";
		public static readonly string TAG_TIGHT_QREF = "TIGHT_QREF";
		public static readonly string TAG_TIGHT_REGULATION = "TIGHT_REGULATION";
		public static readonly string TAG_TIGHT_REGULATION_ISO = "TIGHT_REGULATION_ISO";
		public static readonly string TAG_TIGHT_RESULT = "TIGHT_RESULT";
		public static readonly string TAG_TIGHT_STAB_COMB = "TIGHT_STAB_COMB";
		public static readonly string TAG_TIGHT_STATUS = "TIGHT_STATUS";
		public static readonly string TAG_TIGHT_TEST_COMB = "TIGHT_TEST_COMB";
		public static readonly string TAG_TIGHT_VOLUME = "TIGHT_VOLUME";
		public static readonly string TAG_TIGHT_VOL_TEST = "TIGHT_VOL_TEST";
		public static readonly string TAG_T_COMP = "T_COMP";
		public static readonly string TAG_T_DIFF = "T_DIFF";
		public static readonly string TAG_T_PITOT = "T_PITOT";
		public static readonly string TAG_T_RETURN = "T_RETURN";
		/// <summary>
		/// Rows are matched by exact string comparison. VELCOLITY_GAS shares a prefix with
		/// VELCOLITY but is a separate key, and any other spelling finds neither row.
		/// </summary>
		public static readonly string TAG_VELCOLITY = "VELCOLITY";
		public static readonly string TAG_VELCOLITY_GAS = "VELCOLITY_GAS";
		public static readonly string TAG_VENTILATION_RESULT = "VENTILATION_RESULT";
	}
}

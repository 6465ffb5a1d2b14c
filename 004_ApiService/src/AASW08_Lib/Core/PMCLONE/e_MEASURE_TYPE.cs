/*
 * Splits one byte of codes into consecutive ranges: gases from 1, combustible compounds from 23
 * and other measured quantities from 52, each range opened by a MIN alias and closed by a MAX
 * marker. Several names are aliases of a neighbouring value and auto-numbering continues from the
 * alias, so inserting or removing any member shifts every value after it.
 */
namespace AASW08_Lib.Core.PMCLONE
{
    public enum e_MEASURE_TYPE : byte
    {
        TYPE_GAS_NULL = 0x00,

        TYPE_GAS_MIN,

        /// <summary>
        /// Alias of TYPE_GAS_MIN, so the first gas shares value 1 with the start of the range.
        /// </summary>
        TYPE_GAS_COMB = TYPE_GAS_MIN,
        TYPE_GAS_CH4,
        TYPE_GAS_O2,
        TYPE_GAS_CO,
        TYPE_GAS_NO,
        TYPE_GAS_SO2,
        TYPE_GAS_NO2,
        TYPE_GAS_H2S,
        TYPE_GAS_NH3,
        TYPE_GAS_H2,
        TYPE_GAS_CL2,
        TYPE_GAS_CO_DS,
        TYPE_GAS_H2S_DS,

        /// <summary>
        /// Equals 14, one past the last gas, TYPE_GAS_H2S_DS at 13; the free slots that follow
        /// count on from 15 to 22.
        /// </summary>
        TYPE_GAS_MAX,

        TYPE_GAS_FREE_1,
        TYPE_GAS_FREE_2,
        TYPE_GAS_FREE_3,
        TYPE_GAS_FREE_4,
        TYPE_GAS_FREE_5,
        TYPE_GAS_FREE_6,
        TYPE_GAS_FREE_7,
        TYPE_GAS_FREE_8,

        /// <summary>
        /// Alias of TYPE_GAS_FREE_8, value 22, which makes TYPE_COMB_MIN come out as 23.
        /// </summary>
        TYPE_COMB_INVALID = TYPE_GAS_FREE_8,

        TYPE_COMB_MIN,

        TYPE_COMB_ACETONE = TYPE_COMB_MIN,
        TYPE_COMB_ACETILENE,
        TYPE_COMB_N_BUTANO,
        TYPE_COMB_CICLOESANO,
        TYPE_COMB_N_EPTANO,
        TYPE_COMB_ETANOLO,
        TYPE_COMB_BENZINA,
        TYPE_COMB_N_ESANO,
        TYPE_COMB_IDROGENO,
        TYPE_COMB_ISOPR_ALCOL,
        TYPE_COMB_METANO,
        TYPE_COMB_METANOLO,
        TYPE_COMB_MEK,
        TYPE_COMB_N_PENTANO,
        TYPE_COMB_PROPANO,
        TYPE_COMB_TOLUENE,
        TYPE_COMB_N_OTTANO,
        TYPE_COMB_OSSIDO_CARBONIO,
        TYPE_COMB_ETILE_ACETATO,
        TYPE_COMB_XILENE,
        TYPE_COMB_ETERE,
        TYPE_COMB_ETILENE,
        TYPE_COMB_ISOBUTANO,
        TYPE_COMB_NONANO,

        TYPE_COMB_FREE_1,
        TYPE_COMB_FREE_2,
        TYPE_COMB_FREE_3,
        TYPE_COMB_FREE_4,
        TYPE_COMB_FREE_5,

        /// <summary>
        /// Equals 52: twenty-four compounds take 23 to 46 and five free slots take 47 to 51.
        /// </summary>
        TYPE_COMB_MAX,

        /// <summary>
        /// The measure range starts on 52, the same value as TYPE_COMB_MAX, and TYPE_MEAS_NUM is a
        /// third name for it.
        /// </summary>
        TYPE_MEAS_MIN = TYPE_COMB_MAX,

        TYPE_MEAS_NUM = TYPE_MEAS_MIN,

        TYPE_MEAS_V_IN,

        TYPE_MEAS_V_BAT,

        TYPE_MEAS_V_RTC,

        TYPE_MEAS_V_ADC,

        TYPE_MEAS_V_SEN,

        TYPE_MEAS_V_AUX,

        TYPE_MEAS_I_SEN,

        TYPE_MEAS_I_AUX,

        TYPE_MEAS_T_ADC,

        TYPE_MEAS_T_NTC,

        TYPE_MEAS_T_AZ,

        /// <summary>
        /// Equals 64, one past TYPE_MEAS_T_AZ at 63.
        /// </summary>
        TYPE_MEAS_MAX,

        TYPE_INVALID = 0xFF
    }
}

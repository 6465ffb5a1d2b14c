/*
 * Defines sensor model codes as byte values numbered without gaps from zero, followed by a count
 * marker and an invalid marker at the top of the byte range.
 */
namespace AASW08_Lib.Core.J1
{
    /// <summary>
    /// Backed by byte, so each code fits in one byte; C# does not reject a cast from an unlisted
    /// byte such as 60, which simply yields an unnamed value.
    /// </summary>
    public enum SensorModel : byte
    {
        MODEL_5FO = 0,
        MODEL_A5F = 1,
        MODEL_5NF = 2,
        MODEL_O2C2 = 3,
        MODEL_O2C3 = 4,
        MODEL_5SFF = 5,
        MODEL_5ND = 6,
        MODEL_5F = 7,
        MODEL_5MF = 8,
        MODEL_NP17 = 9,
        MODEL_COCX = 10,
        MODEL_HCO2 = 11,
        MODEL_INP20CO2T = 12,
        MODEL_INP20CO2P = 13,
        MODEL_INP20CO2V = 14,
        MODEL_TGS2611 = 15,
        MODEL_H2SA1 = 16,
        MODEL_LUM6511_CO2 = 17,
        MODEL_LUM6511_CO = 18,
        MODEL_LUM6511_CH4 = 19,
        MODEL_NO_AE = 20,
        MODEL_LFO2_A4 = 21,
        MODEL_4OXLL = 22,
        MODEL_O2M_100 = 23,
        MODEL_S_4OX = 24,
        MODEL_COAX = 25,
        MODEL_GS_4NH3_300 = 26,
        MODEL_O2A2NI = 27,
        MODEL_GS_4COF = 28,
        MODEL_GS_4NO = 29,
        MODEL_NE4_NO = 30,
        MODEL_NO_A1 = 31,
        MODEL_4OXV = 32,
        MODEL_5SC = 33,
        MODEL_MSH_P_HC = 34,
        MODEL_INP20CH4V = 35,
        MODEL_GS_A5CO = 36,
        MODEL_4HYT = 37,
        MODEL_H2SAE = 38,
        MODEL_NT_NH3_PL300 = 39,
        MODEL_A5F_PLUS = 40,
        MODEL_H23E = 41,
        MODEL_WSGSSRH_1XD = 42,
        MODEL_WSGSMH_410D = 43,
        MODEL_SB_42A_00 = 44,
        MODEL_NAP_56A = 45,
        MODEL_WSGSGS_4CO = 46,
        MODEL_WSGSCO_AF = 47,
        MODEL_WSGS2112B20 = 48,
        MODEL_AACSE50SS = 49,
        MODEL_AACSE67SS = 50,
        MODEL_AACSE70SS = 51,
        MODEL_WSGSCTL4 = 52,
        MODEL_WSGSGS_4NH3 = 53,
        /// <summary>
        /// Equals the number of models listed before it, 54 for codes 0 through 53, so any code
        /// below it names a model.
        /// </summary>
        MODEL_MAX = 54,
        /// <summary>
        /// 255 is the largest byte value, set well apart from the model codes and MODEL_MAX so it
        /// never collides with them.
        /// </summary>
        MODEL_INVALID = 255
    }
}

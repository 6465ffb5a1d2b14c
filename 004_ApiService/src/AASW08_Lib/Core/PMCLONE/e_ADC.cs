/*
 * Names ADC input channels as bytes 0 to 9; ADC_MAX is their count, ten, and 0xFF marks invalid.
 */
namespace AASW08_Lib.Core.PMCLONE
{
    public enum e_ADC : byte
    {
        ADC_SEN_1 = 0x00,
        ADC_SEN_2,
        ADC_SEN_3,
        ADC_SEN_4,
        ADC_SEN_5,
        ADC_VBAT,
        ADC_FREE_1,
        ADC_FREE_2,
        ADC_NTC,
        ADC_HW_CFG,     // aggiunto per PM204
        ADC_MAX,
        ADC_INVALID = 0xFF
    }
}

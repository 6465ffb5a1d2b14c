/*
 * Display languages numbered 0 to 6; LANGUAGE_MAX equals their count, seven, and 0xFF marks an
 * invalid value.
 */
namespace AASW08_Lib.Core.PMCLONE
{
    public enum e_LANGUAGE : byte
    {
        LANGUAGE_ITALIAN = 0x00,
        LANGUAGE_ENGLISH,
        LANGUAGE_FRENCH,
        LANGUAGE_SPANISH,
        LANGUAGE_GERMAN,
        LANGUAGE_RUSSIAN,
        LANGUAGE_PORTUGUESE,

        LANGUAGE_MAX,
        LANGUAGE_INVALID = 0xFF
    }
}

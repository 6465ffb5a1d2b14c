/*
 * Application project identifiers stored as bytes, with 0 meaning none.
 */
namespace ApiService
{
    public enum e_AppProjectId : byte
    {
        NONE = 0,
        GALRELIA_SMART = 1,
        GALRELIA_SMART_ANALYSIS = 2,
        SYBENO = 3
    }
}

/*
 * Device models as bytes: PM201 to PM208 take 0 to 7, PM401 to PM408 take 8 to 15, and 0xFF marks
 * invalid.
 */
namespace AASW08_Lib.Core.PMCLONE
{
    public enum e_MODEL : byte
    {
        MODEL_PM201 = 0,
        MODEL_PM202,
        MODEL_PM203,
        MODEL_PM204,
        MODEL_PM205,
        MODEL_PM206,
        MODEL_PM207,
        MODEL_PM208,

        MODEL_PM401,
        MODEL_PM402,
        MODEL_PM403,
        MODEL_PM404,
        MODEL_PM405,
        MODEL_PM406,
        MODEL_PM407,
        MODEL_PM408,

        MODEL_INVALID = 0xFF
    }
}

/*
 * Exposes the GFW01XZ code string as a compile-time constant.
 */
namespace ApiService.Utility
{
    public class GFW01XZConstants
    {
        public const string CODE = "GFW01XZ";
    }
}

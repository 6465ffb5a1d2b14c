/*
 * Lists customers as enum values stored in an unsigned 16-bit integer.
 */
namespace ApiService.Utility
{
    public enum e_Customer : ushort
    { 
        /// <summary>
        /// Being zero, this is also the default of any unassigned e_Customer.
        /// </summary>
        Galrelia = 0
    }
}

/*
 * Carries an attempt count and a success flag as one result.
 */
namespace EVVARIO.Interfaces
{
    public class UIDialogPermissionResult
    {
        public int Attempts { get; set; }

        public bool Success { get; set; }
    }
}

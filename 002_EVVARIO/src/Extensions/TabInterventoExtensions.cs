/*
 * Sets an intervention's notes, storing an empty string when given null.
 */
using EVVARIO.Models;

namespace EVVARIO.Extensions
{
    public static class TabInterventoExtensions
    {
        public static void UpdateFields(this TabIntervento intervento, string notes)
        {
            intervento.Notes = notes ?? "";
        }
    }
}

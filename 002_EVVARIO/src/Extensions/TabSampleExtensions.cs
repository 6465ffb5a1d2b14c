/*
 * Sets a sample's notes, storing an empty string in place of a null value.
 */
using EVVARIO.Models;
using MITEVEX.Utility.Core;

namespace EVVARIO.Extensions
{
    public static class TabSampleExtensions
    {
        public static void UpdateFields(this TabSample sample, string notes)
        {
            sample.Notes = notes ?? "";
        }
    }
}

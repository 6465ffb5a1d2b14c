/*
 * Copies the identity fields and notes of one site into another, turning null values into empty
 * strings.
 */
using EVVARIO.Models;

namespace EVVARIO.Extensions
{
    public static class TabSitoExtensions
    {
        public static void UpdateFields(this TabSito sito, TabSito updatedSito)
        {
            // A null source is ignored and leaves the site untouched.
            if (updatedSito != null)
            {
                sito.UpdateFields(updatedSito.Tag, updatedSito.Manufacturer, updatedSito.Model, updatedSito.SerialNumber, updatedSito.Notes);
            }
        }
        /// <summary>
        /// After this overload runs, none of the five fields is null.
        /// </summary>
        public static void UpdateFields(this TabSito sito, string tag, string manuf, string model, string sn, string notes)
        {
            sito.Tag = tag ?? "";
            sito.Manufacturer = manuf ?? "";
            sito.Model = model ?? "";
            sito.SerialNumber = sn ?? "";
            sito.Notes = notes ?? "";
        }
    }
}

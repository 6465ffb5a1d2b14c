/*
 * Reads and writes application settings, each keyed by the simple name of type argument T.
 */
using EVVARIO.Services;

namespace SYBENO.Interfaces
{
	public class PrefService : IPrefService
	{
		/// <summary>
		///  Not implemented
		/// </summary>
		public string SHARED_NAME { get { throw new System.NotImplementedException(); } }

		public string Get<T>(string defaultValue = "", bool allowEmptyValue = true)
		{
			string val = (string)Properties.Settings.Default[typeof(T).Name];
			// Blank values give defaultValue only when allowEmptyValue is false.
			if (!allowEmptyValue && string.IsNullOrWhiteSpace(val))
				return defaultValue;
			return val;
		}
		public bool Get<T>(bool defaultValue)
		{
			// defaultValue goes unused; the stored setting is unboxed directly.
			return (bool)Properties.Settings.Default[typeof(T).Name];
		}
		public int Get<T>(int defaultValue)
		{
			return (int)Properties.Settings.Default[typeof(T).Name];
		}
		public long Get<T>(long defaultValue)
		{
			return (long)Properties.Settings.Default[typeof(T).Name];
		}
		public void Set<T>(object val)
		{
			Properties.Settings.Default[typeof(T).Name]=val;
			// Saves at once, so each Set persists.
			Properties.Settings.Default.Save();
		}


	}
}

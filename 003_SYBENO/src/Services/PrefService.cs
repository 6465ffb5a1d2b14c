/*
 * Reads and writes application settings through Settings.Default, keyed by the simple name of the
 * type argument T; Set stores a value and saves it at once, and Get overloads return it cast to
 * string, bool, int or long.
 */
using System;
using EVVARIO.Services;
using SYBENO.Properties;

namespace SYBENO.Services
{
    public class PrefService : IPrefService
    {

        public string SHARED_NAME => throw new NotImplementedException();


        /// <summary>
        /// With allowEmptyValue false, a null, empty or whitespace stored value yields
        /// defaultValue; for example, a stored " " returns defaultValue.
        /// </summary>
        public string Get<T>(string defaultValue = "", bool allowEmptyValue = true)
        {
            // Types sharing one simple name in different namespaces map to the same setting.
            string value = (string)Settings.Default[typeof(T).Name];

            if (allowEmptyValue == true)
            {
                return value;

            }
            else
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    return value;
                }

            }
            return defaultValue;
        }

        public bool Get<T>(bool defaultValue)
        {
            return (bool)Settings.Default[typeof(T).Name];
        }

        public int Get<T>(int defaultValue)
        {
            return (int)Settings.Default[typeof(T).Name];
        }

        public long Get<T>(long defaultValue)
        {
            return (long)Settings.Default[typeof(T).Name];
        }

        public void Set<T>(object val)
        {
            Settings.Default[typeof(T).Name] = val;
            // Saving inside Set persists each change immediately.
            Settings.Default.Save();
        }

    }
}

/*
 * Preference store contract: Set writes a value, while Get overloads read string, bool, int or
 * long values with caller defaults.
 */
using AASW08_Lib.Core.Data.Analyzer;

namespace EVVARIO.Services {
  public interface IPrefService {
    string SHARED_NAME { get; }

    void Set<T>(object val);

    string Get<T>(string defaultValue = "", bool allowEmptyValue = true);

    bool Get<T>(bool defaultValue);

    int Get<T>(int defaultValue);

    long Get<T>(long defaultValue);

  }
}

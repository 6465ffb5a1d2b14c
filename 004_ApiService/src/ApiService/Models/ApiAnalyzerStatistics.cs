/*
 * Holds raw and result strings for analyzer statistics, plus an IdToken that both JSON serializers
 * skip and only code in the same assembly can set.
 */
#region Using directives

using System.Text.Json.Serialization;

#endregion

namespace ApiService.Models
{
    public class ApiAnalyzerStatistics
    {
        #region Private fields

        private string _raw;
        private string _result;
        private string _valid_token;

        #endregion

        #region Public properties

        public string raw { get => _raw; set => _raw = value; }
        public string result { get => _result; set => _result = value; }
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string IdToken { get => _valid_token; internal set => _valid_token = value; }

        #endregion
    }
}

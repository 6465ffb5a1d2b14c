/*
 * Wraps a deserialized list of ApiGateway entries and formats them into one string for logging.
 */
using System.Collections.Generic;

namespace ApiService.Models
{
    public class ApiGatewayList
    {
        List<ApiGateway> _list;
        public List<ApiGateway> list
        {
            get => _list;
            set => _list = value;
        }
        public override string ToString()
        {
            if (null != list && list.Count > 0)
            {
                string str = "";
                foreach (var item in list)
                    str += item.ToString() + "-";
                return str;
            }
            // A null or empty list falls back to the default type-name text.
            return base.ToString();
        }
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public string IdToken { get; set; }
    }
    //----------------------------------------------------------------------------------------------------------
}

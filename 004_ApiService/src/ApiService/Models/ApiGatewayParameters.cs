/*
 * Carries the parameters for one gateway request, identified by MAC address, type and number,
 * together with its data and result text.
 */
namespace ApiService.Models
{
    public class ApiGatewayParameters
    {
        string _mac_address;
        public string mac_address /* arrive lowerCase and no dashes (-) */
        {
            get => _mac_address;
            // Stored with invariant-culture lowercasing; null stays null, and dashes are not
            // removed here.
            set =>
                _mac_address = value? .ToLowerInvariant() ?? value; /* arrive lowerCase and no dashes (-) */
        }
        string _type;
        public string type
        {
            get => _type;
            set => _type = value;
        }
        byte _number;
        public byte number
        {
            get => _number;
            set => _number = value;
        }
        string _data;
        public string data
        {
            get => _data;
            set => _data = value;
        }
        string _result;
        public string result
        {
            get => _result;
            set => _result = value;
        }
        public override string ToString()
        {
            // Null fields concatenate as empty text, so only the dashes remain for them.
            return "" + mac_address + "-" + data + "-" + result;
        }
    }
}

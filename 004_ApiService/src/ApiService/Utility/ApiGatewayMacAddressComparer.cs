/*
 * Treats two ApiGateway objects as equal when their mac_address values match, so hash-based
 * collections deduplicate gateways by MAC address.
 */
using System.Collections.Generic;
using ApiService.Models;

namespace ApiService.Utility
{
    public class ApiGatewayMacAddressComparer : IEqualityComparer<ApiGateway>
    {
        public bool Equals(ApiGateway x, ApiGateway y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            return x.mac_address == y.mac_address;
        }

        public int GetHashCode(ApiGateway gateway)
        {
            if (gateway == null) return 0;
            // Null gateways and null addresses hash to 0, consistent with Equals.
            return gateway.mac_address?.GetHashCode() ?? 0;
        }
    }
}

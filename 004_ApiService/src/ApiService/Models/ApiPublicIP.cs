/*
 * Holds a single IP address string in its ip property.
 */
namespace ApiService.Models
{
    public class ApiPublicIP
    {
        public string ip { get; set; }
    }
}

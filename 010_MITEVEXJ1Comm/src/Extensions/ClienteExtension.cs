/*
 * Joins a customer's address fields into one line: "address - postal, city (state) - country".
 */
using mitevex.j1grpc;

namespace MITEVEX.J1Comm.Extensions
{
    public static class ClienteExtension
    {
		public static string ToAddress(this Cliente c)
		{
			return c.Address + " - " + c.Postal + ", " + c.City + " (" + c.State + ") - " + c.Country;
		}
    }
}

/*
 * Copies editable contact fields into an existing customer, turning nulls into empty strings, and
 * filters a customer list by Family.
 */
using AASW08_Lib.Core.Data.Analyzer;
using EVVARIO.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EVVARIO.Extensions
{
    public static class TabCustomerExtensions
    {
        public static void UpdateFields(this TabCustomer customer, TabCustomer updatedCustomer)
        {
            // A null source leaves the customer unchanged rather than blanking it. Otherwise
            // exactly the ten fields below are copied, so Surname, Boiler, Date and Family keep
            // their current values.
            if (updatedCustomer != null)
            {
                customer.UpdateFields(updatedCustomer.Name, updatedCustomer.Contact, updatedCustomer.Address, updatedCustomer.Phone, updatedCustomer.Email, updatedCustomer.Zip, updatedCustomer.City, updatedCustomer.StateProvince, updatedCustomer.Country, updatedCustomer.Notes);
            }
        }
        public static void UpdateFields(this TabCustomer customer, string name, string contact, string address, string phone, string email, string zip, string city, string province, string country, string notes)
        {
            // Every argument maps null to an empty string, so after this call none of these ten
            // fields is null.
            customer.Name = name ?? "";
            customer.Contact = contact ?? "";
            // Only '\n' is replaced, and Trim acts only at the ends. So " Main St\nNorth " becomes
            // "Main St North", while a '\r' inside the text stays where it is.
            customer.Address = address?.Replace('\n', ' ')?.Trim() ?? "";  // pulisco il nuovo campo indirizzo da potenziali caratteri di 'a capo'
            customer.Phone = phone ?? "";
            customer.Email = email ?? "";
            customer.Zip = zip ?? "";
            customer.City = city ?? "";
            customer.StateProvince = province ?? "";
            customer.Country = country ?? "";
            customer.Notes = notes ?? "";
        }

        /// <summary>
        /// A deferred query: customers added to or removed from the list before enumeration are
        /// reflected in the result.
        /// </summary>
        public static IEnumerable<TabCustomer> J1Customers(this List<TabCustomer> customers)
        {
            return customers.Where(c => c.Family == e_AnalyzerType.J1);
        }
    }
}

/*
 * Holds per-customer settings records and answers lookups over them. Customer is a plain settings
 * record. Customers is a list of these records. Each lookup keeps only enabled entries whose
 * Audience, AuthScheme or OAuthHost equals the given key, then returns a field of the first match,
 * or the field type's default when nothing matches. Keys are compared with string ==, so matching
 * is ordinal and case-sensitive, and a null key matches only entries whose key is also null. List
 * order decides which entry wins when several enabled entries share a key. CustomersConstants
 * exposes static strings used as identifiers.
 */
using System.Collections.Generic;
using System.Linq;

namespace ApiService.Customers
{
    /// <summary>
    /// Lista dei vari clienti Galrelia.
    /// </summary>
    public class Customer
    {


        /// <summary>
        /// Every lookup in Customers skips entries with Enabled false, and so does AuthSchemes, so
        /// clearing this hides the customer without removing it from the list.
        /// </summary>
        public virtual bool Enabled 
        {
            get;
            set;
        }
        /// <summary>
        /// AuthScheme
        /// </summary>
        public virtual string AuthScheme
        {
            get;
            set;
        }
        public virtual string Authority
        {
            get;
            set;
        }
        public virtual string Audience
        {
            get;
            set;
        }
        public virtual string FireKey
        {
            get;
            set;
        }
        public string FCMNotificationTitle { get; set; }
        public string VolatileGoogleServiceAccountJsonKey { get; set; }
        public string VolatileGoogleSkillKey { get; set; }
        public bool FotaEnabled { get; set; }
        public string OAuthHost { get; set; }
        public string Favicon { get; set; }
        public string Website { get; set; }
        public string Company { get; set; }
        public string AlexaLWAClientId { get; set; }
        public string AlexaLWAClientSecret { get; set; }
        public string AlexaLWAUri { get; set; }
        public string CompanyFriendly { get; set; }

        public override string ToString()
        {
            // Returns the AuthScheme, which is also the key that the customer-name lookups match
            // on, so a printed customer shows the name those lookups expect.
            return AuthScheme;
        }
    }
    public class Customers : List<Customer>
    {
        /// <summary>
        /// Returns the whole record of the first enabled entry with this audience, or null when
        /// none matches.
        /// </summary>
        public Customer GetByaudience(string audience)
        {
            return (from entry in this
                    where entry.Enabled && entry.Audience == audience
                    select entry).FirstOrDefault();
        }

        /// <summary>
        /// Builds a new array on every read, in list order, with one item per enabled entry. It can
        /// hold duplicates or nulls, and it is empty when no entry is enabled.
        /// </summary>
        public string[] AuthSchemes
        {
            get
            {
                return (from entry in this
                        where entry.Enabled
                         select entry.AuthScheme).ToArray();
            }
        }

        public string FireKeyByAudience(string audience)
        {
            return (from entry in this
                    where entry.Enabled && entry.Audience == audience
                    select entry.FireKey).FirstOrDefault();
        }

        /// <summary>
        /// The customer name is matched against AuthScheme, not against Company or CompanyFriendly.
        /// </summary>
        public string AudienceByCustomerName(string customerName)
        {
            return (from entry in this
                    where entry.Enabled && entry.AuthScheme == customerName
                    select entry.Audience).FirstOrDefault();
        }

        public string FCMTitleByAudience(string audience)
        {
            return (from entry in this
                     where entry.Enabled && entry.Audience == audience
                     select entry.FCMNotificationTitle).FirstOrDefault();
        }



        public string CustomerByAudience(string audience)
        {

            return (from entry in this
                     where entry.Enabled && entry.Audience == audience
                    select entry.AuthScheme).FirstOrDefault();
        }
        public string SkillKeyByCustomer(string customer)
        {

            return (from entry in this
                     where entry.Enabled && entry.AuthScheme == customer
                    select entry.VolatileGoogleSkillKey).FirstOrDefault();
        }

        /// <summary>
        /// FirstOrDefault on a bool yields false when no enabled entry has this AuthScheme, so an
        /// unknown customer reads the same as one with FotaEnabled off.
        /// </summary>
        public bool FotaEnabledForCustomer(string customer)
        {

            return (from entry in this
                     where entry.Enabled && entry.AuthScheme == customer
                    select entry.FotaEnabled).FirstOrDefault();
        }
        /// <summary>
        /// Favicon by host 
        /// </summary>
        /// <param name="host"></param>
        /// <returns></returns>
        public string FaviconByHost(string host)
        {

            // The host lookups here and below match on OAuthHost. Two enabled entries with the
            // same host resolve to the earlier one in the list.
            return (from entry in this
                      where entry.Enabled && entry.OAuthHost == host
                        select entry.Favicon).FirstOrDefault();
        }
        public string WebsiteByHost(string host)
        {

            return (from entry in this
                     where entry.Enabled && entry.OAuthHost == host
                        select entry.Website).FirstOrDefault();
        }

        public string CompanyByHost(string host)
        {

            return (from entry in this
                     where entry.Enabled && entry.OAuthHost == host
                     select entry.Company).FirstOrDefault();
        }

        public string LwaClientIdByAudience(string audience)
        {

            return (from entry in this
                     where entry.Enabled && entry.Audience == audience
                     select entry.AlexaLWAClientId).FirstOrDefault();
        }
        public string LwaClientSecretByAudience(string audience)
        {

            return (from entry in this
                     where entry.Enabled && entry.Audience == audience
                     select entry.AlexaLWAClientSecret).FirstOrDefault();
        }
        public string LwaUriByAudience(string audience)
        {

            return (from entry in this
                     where entry.Enabled && entry.Audience == audience
                     select entry.AlexaLWAUri).FirstOrDefault();
        }

    }

    /// <summary>
    /// The fields are public static and not readonly, so any code can reassign them. The two
    /// properties return the same value on every read.
    /// </summary>
    public class CustomersConstants
    {
        public static string GalreliaAudience = "";

    public static string Galrelia
        {

            get { return ""; }

        }

        public static string JalnetroAudience = "";

        public static string Jalnetro
        {

            get { return ""; }


        }

        public static string ProjectGalreliaAASW18 = "";
        public static string ProjectGalreliaAASW19 = "";
    }
}

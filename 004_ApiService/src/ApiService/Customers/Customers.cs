using System.Collections.Generic;
using System.Linq;

namespace ApiService.Customers
{
    /// <summary>
    /// Lista dei vari clienti Galrelia.
    /// </summary>
    public class Customer
    {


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
            return AuthScheme;
        }
    }
    public class Customers : List<Customer>
    {
        public Customer GetByaudience(string audience)
        {
            return (from entry in this
                    where entry.Enabled && entry.Audience == audience
                    select entry).FirstOrDefault();
        }

        public string[] AuthSchemes
        {
            get
            {
                var c = (from entry in this
                        where entry.Enabled
                         select entry.AuthScheme).ToArray();
                return c;
            }
        }

        public string FireKeyByAudience(string audience)
        {
            var c = (from entry in this
                    where entry.Enabled && entry.Audience == audience
                    select entry.FireKey).FirstOrDefault();
            return c;
        }

        public string AudienceByCustomerName(string customerName)
        {
            var c = (from entry in this
                    where entry.Enabled && entry.AuthScheme == customerName
                    select entry.Audience).FirstOrDefault();
            return c;
        }

        public string FCMTitleByAudience(string audience)
        {
            var c = (from entry in this
                     where entry.Enabled && entry.Audience == audience
                     select entry.FCMNotificationTitle).FirstOrDefault();
            return c;
        }



        public string CustomerByAudience(string audience)
        {

            var c = (from entry in this
                     where entry.Enabled && entry.Audience == audience
                    select entry.AuthScheme).FirstOrDefault();
            return c;
        }
        public string SkillKeyByCustomer(string customer)
        {

            var c = (from entry in this
                     where entry.Enabled && entry.AuthScheme == customer
                    select entry.VolatileGoogleSkillKey).FirstOrDefault();
            return c;
        }

        public bool FotaEnabledForCustomer(string customer)
        {

            var c = (from entry in this
                     where entry.Enabled && entry.AuthScheme == customer
                    select entry.FotaEnabled).FirstOrDefault();
            return c;
        }
        /// <summary>
        /// Favicon by host 
        /// </summary>
        /// <param name="host"></param>
        /// <returns></returns>
        public string FaviconByHost(string host)
        {

            var f = (from entry in this
                      where entry.Enabled && entry.OAuthHost == host
                        select entry.Favicon).FirstOrDefault();
            return f;
        }
        public string WebsiteByHost(string host)
        {

            var f = (from entry in this
                     where entry.Enabled && entry.OAuthHost == host
                        select entry.Website).FirstOrDefault();
            return f;
        }

        public string CompanyByHost(string host)
        {

            var f = (from entry in this
                     where entry.Enabled && entry.OAuthHost == host
                     select entry.Company).FirstOrDefault();
            return f;
        }

        public string LwaClientIdByAudience(string audience)
        {

            var f = (from entry in this
                     where entry.Enabled && entry.Audience == audience
                     select entry.AlexaLWAClientId).FirstOrDefault();
            return f;
        }
        public string LwaClientSecretByAudience(string audience)
        {

            var f = (from entry in this
                     where entry.Enabled && entry.Audience == audience
                     select entry.AlexaLWAClientSecret).FirstOrDefault();
            return f;
        }
        public string LwaUriByAudience(string audience)
        {

            var f = (from entry in this
                     where entry.Enabled && entry.Audience == audience
                     select entry.AlexaLWAUri).FirstOrDefault();
            return f;
        }

    }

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

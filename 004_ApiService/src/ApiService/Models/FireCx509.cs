namespace ApiService.Models
{
    /// <summary>
    /// Claims of a sign-in id token (JWT payload) that JwtUtility reads.
    /// </summary>
    public class FireCx509
    {
        public string user_id { get; set; }
        public string email { get; set; }
        public string aud { get; set; }
        public string exp { get; set; }
    }
}

namespace ApiService.Models
{
    /// <summary>
    /// Error object of the sign-in service, carried in FireAccount.error and FireException.
    /// </summary>
    public class FireError
    {
        public string code { get; set; }
        public string message { get; set; }
        public string status { get; set; }
    }
}

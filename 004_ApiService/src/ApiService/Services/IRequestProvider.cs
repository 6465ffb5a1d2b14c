using System.Threading.Tasks;

namespace ApiService.Services
{
    public interface IRequestProvider
    {
        /// <summary>
        /// By default a failed request is turned into an API exception; pass false to handle the
        /// failure yourself. An empty token means no token is supplied.
        /// </summary>
        Task<TResult> GetAsync<TResult>(string uri, string token = "", bool toApiException = true, bool log = false);

        /// <summary>
        /// This overload sends and receives the same type; use the two-type overload when the
        /// request and response shapes differ.
        /// </summary>
        Task<TResult> PostAsync<TResult>(string uri, TResult data, string token = "", bool toApiException = true, bool log = false, string clientKey = null, string clientSecret = null);

        Task<TResult> PostAsync<TResult, TIngress>(string uri, TIngress data, string token = "", bool toApiException = true, bool log = false);

        /// <summary>
        /// Returns the raw response body; the media type can be changed for payloads that are not
        /// JSON.
        /// </summary>
        Task<string> PostAsyncToString<TIngress>(string uri, TIngress data, string token = "", string mediaType = "application/json", bool toApiException = true, bool log = false);

        /// <summary>
        /// Sends the whole content as the body of a PUT.
        /// </summary>
        Task<TResult> PutAsync<TResult>(string url, TResult content, string token = "", bool toApiException = true, bool log = false);

        /// <summary>
        /// Appends name, value pairs to the query of the url; a pair whose value is null or empty is left out.
        /// </summary>
        string AppendOptionalQuery(string url, params string[] nameValuePairs);
    }
}

/*
 * Sends HTTP POST, GET and PUT requests and turns their string responses into typed results or raw
 * strings. Each call builds its own HttpClient through CreateHttpClient, which sets the Accept
 * header and either Bearer or Basic authorization. A non-success status becomes a SessionException
 * or an ApiException when toApiException is set. Any other failure is rewrapped as an ApiException
 * with RequestTimeout. All request methods share one Stopwatch, restarting it on entry so that Log
 * can report elapsed time; concurrent calls on one instance therefore report time since whichever
 * call restarted it last.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ApiService.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using MITEVEX.Utility.Core;
using System.Diagnostics;
using MITEVEX.Lang;

namespace ApiService.Services
{
    public class RequestProvider : IRequestProvider
    {
        /// <summary>
        /// Restarted at the top of every request method and read only by Log, so a logged time
        /// covers the span from the latest restart on this instance.
        /// </summary>
        Stopwatch sw = new Stopwatch();

        /// <summary>
        /// Request and result share one type. A string payload is sent unchanged as text/xml and
        /// the raw response string is returned. Any other payload is sent as JSON and the response
        /// is deserialized into TResult. The client key and secret are used only when token is
        /// empty.
        /// </summary>
        public async Task<TResult> PostAsync<TResult>(string uri, TResult data, string token = "", bool toApiException = true, bool log = false, string clientKey = null, string clientSecret = null)
        {
            try
            {
                sw.Restart();
                string responseDump = "";
                using (HttpClient httpClient = CreateHttpClient(token, clientKey, clientSecret))
                {
                    // The string check decides both the body form and, at the end, whether the
                    // response is deserialized.
                    HttpContent content = new StringContent(data is string ? data as string : MITEVEX.Utility.Core.Utility.SerializeObject(data));
                    if (data is string) content.Headers.ContentType = new MediaTypeHeaderValue("text/xml");
                    else content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                    var response = await httpClient.PostAsync(uri, content);

                    // The body is read before the status check so that logging and the thrown
                    // exception both carry the server's reply.
                    responseDump = await response.Content.ReadAsStringAsync();

                    if (log) Log(responseDump, data);

                    // With toApiException false, a failed response is not thrown and its error
                    // body goes on to deserialization like a normal one.
                    if (!response.IsSuccessStatusCode && toApiException)
                    {
                        // ToThrowSessionException decides, from the status code and body, which of
                        // the two exception types is raised.
                        if (SessionException.ToThrowSessionException(response.StatusCode, responseDump))
                            throw new SessionException(response.StatusCode, responseDump);
                        else
                            throw new ApiException(response.StatusCode, responseDump);
                    }

                    // Because data is typed TResult, a string payload means TResult can hold a
                    // string, and the cast through object lets the generic method return it.
                    if (data is string)
                        return (TResult)(object)responseDump;
                }

                // Deserialization runs inside the try, so malformed JSON is also reported as
                // RequestTimeout by the catch-all below.
                return MITEVEX.Utility.Core.Utility.DeserializeObject<TResult>(responseDump);
            }
            catch (SessionException)
            {
                // Rethrown as is so the general catch below does not rewrap it and lose its real
                // status code.
                throw;
            }
            catch (ApiException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Network errors, timeouts and parse failures all surface as RequestTimeout with
                // only the original message kept.
                throw new ApiException(HttpStatusCode.RequestTimeout, ex.Message);
            }
        }

        /// <summary>
        /// Uses separate request and response types. A string payload goes out as application/xml,
        /// but the response is always deserialized, even then. Client-key authorization is not
        /// offered here.
        /// </summary>
        public async Task<TResult> PostAsync<TResult, TIngress>(string uri, TIngress data, string token = "", bool toApiException = true, bool log = false)
        {
            try
            {
                sw.Restart();
                string responseDump = "";
                using (HttpClient httpClient = CreateHttpClient(token))
                {
                    HttpContent content = new StringContent(data is string ? data as string : MITEVEX.Utility.Core.Utility.SerializeObject(data));
                    if (data is string) content.Headers.ContentType = new MediaTypeHeaderValue("application/xml");
                    else content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                    var response = await httpClient.PostAsync(uri, content);

                    responseDump = await response.Content.ReadAsStringAsync();

                    // The fixed tag replaces the caller name that Log would otherwise record.
                    if (log) Log(responseDump, data, "POST-TIRD");

                    if (!response.IsSuccessStatusCode && toApiException)
                    {
                        if (SessionException.ToThrowSessionException(response.StatusCode, responseDump))
                            throw new SessionException(response.StatusCode, responseDump);
                        else
                            throw new ApiException(response.StatusCode, responseDump);
                    }
                }

                return MITEVEX.Utility.Core.Utility.DeserializeObject<TResult>(responseDump);
            }
            catch (SessionException)
            {
                throw;
            }
            catch (ApiException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ApiException(HttpStatusCode.RequestTimeout, ex.Message);
            }
        }

        /// <summary>
        /// Returns the raw response body without deserializing it. The caller's mediaType is
        /// applied whatever the payload type, so a string payload is not given an XML type
        /// automatically.
        /// </summary>
        public async Task<string> PostAsyncToString<TIngress>(string uri, TIngress data, string token = "", string mediaType = "application/json", bool toApiException = true, bool log = false)
        {
            try
            {
                sw.Restart();
                string responseDump = "";
                using (HttpClient httpClient = CreateHttpClient(token))
                {
                    HttpContent content = new StringContent(data is string ? data as string : MITEVEX.Utility.Core.Utility.SerializeObject(data));
                    content.Headers.ContentType = new MediaTypeHeaderValue(mediaType);

                    var response = await httpClient.PostAsync(uri, content);

                    responseDump = await response.Content.ReadAsStringAsync();

                    if (log) Log(responseDump, data);

                    if (!response.IsSuccessStatusCode && toApiException)
                    {
                        if (SessionException.ToThrowSessionException(response.StatusCode, responseDump))
                            throw new SessionException(response.StatusCode, responseDump);
                        else
                            throw new ApiException(response.StatusCode, responseDump);
                    }
                }
                return responseDump;
            }
            catch (SessionException)
            {
                throw;
            }
            catch (ApiException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ApiException(HttpStatusCode.RequestTimeout, ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other methods, this one treats only a 401 status as a session failure and
        /// does not call ToThrowSessionException. The uri is logged in place of a request body.
        /// </summary>
        public async Task<TResult> GetAsync<TResult>(string uri, string token = "", bool toApiException = true, bool log = false)
        {
            try
            {
                sw.Restart();
                string responseDump = "";
                using (HttpClient httpClient = CreateHttpClient(token))
                {
                    var response = await httpClient.GetAsync(uri);

                    responseDump = await response.Content.ReadAsStringAsync();

                    if (log) Log(responseDump, uri, "GET");

                    if (!response.IsSuccessStatusCode && toApiException)
                    {
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                            throw new SessionException(response.StatusCode, responseDump);
                        else
                            throw new ApiException(response.StatusCode, responseDump);
                    }
                }
                return MITEVEX.Utility.Core.Utility.DeserializeObject<TResult>(responseDump);
            }
            catch (SessionException)
            {
                throw;
            }
            catch (ApiException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ApiException(HttpStatusCode.RequestTimeout, ex.Message);
            }
        }

        public async Task<TResult> PutAsync<TResult>(string url, TResult content, string token = "", bool toApiException = true, bool log = false)
        {
            try
            {
                sw.Restart();
                string responseDump = "";
                using (HttpClient httpClient = CreateHttpClient(token))
                {
                    // The content is always JSON-serialized here, including when it is a string.
                    HttpContent body = new StringContent(MITEVEX.Utility.Core.Utility.SerializeObject(content));
                    body.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                    var response = await httpClient.PutAsync(url, body);

                    responseDump = await response.Content.ReadAsStringAsync();

                    if (log) Log(responseDump, content, "PUT");

                    if (!response.IsSuccessStatusCode && toApiException)
                    {
                        if (SessionException.ToThrowSessionException(response.StatusCode, responseDump))
                            throw new SessionException(response.StatusCode, responseDump);
                        else
                            throw new ApiException(response.StatusCode, responseDump);
                    }
                }
                return MITEVEX.Utility.Core.Utility.DeserializeObject<TResult>(responseDump);
            }
            catch (SessionException)
            {
                throw;
            }
            catch (ApiException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ApiException(HttpStatusCode.RequestTimeout, ex.Message);
            }
        }

        /// <summary>
        /// Reads its arguments as name and value pairs, for example ("a","1","b","","c"). Here only
        /// a=1 is passed to BuildQuery: b is skipped because its value is empty, and the trailing c
        /// has no value, so the loop ends once i+1 reaches the length of 5. Values are escaped, but
        /// names are not.
        /// </summary>
        public string AppendOptionalQuery(string url, params string[] nameValuePairs)
        {
            UriBuilder builder = new UriBuilder(url);
            for (int i = 0; i + 1 < nameValuePairs.Length; i += 2)
            {
                if (string.IsNullOrEmpty(nameValuePairs[i + 1]))
                    continue;
                ApiUtility.BuildQuery(builder, nameValuePairs[i] + "=" + Uri.EscapeDataString(nameValuePairs[i + 1]));
            }
            return builder.ToString();
        }

        /// <summary>
        /// The caller owns the returned client and disposes of it with its using block. A token
        /// takes precedence. Otherwise a client key gives Basic authorization built from Base64 of
        /// the UTF-8 text "key:secret". A null secret concatenates as empty, so the text becomes
        /// "key:".
        /// </summary>
        HttpClient CreateHttpClient(string token = "", string clientKey = null, string clientSecret = null)
        {
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            if (!string.IsNullOrEmpty(token))
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            else if (!string.IsNullOrEmpty(clientKey))
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(clientKey + ":" + clientSecret)));

            return httpClient;
        }

        /// <summary>
        /// Without an explicit tag, the caller is the calling method's name. The request is
        /// rendered with ToString, so a non-string payload is logged as whatever its type's
        /// ToString returns.
        /// </summary>
        void Log(string response, object request, [CallerMemberName] string caller = "REQ_PROV")
        {
            Logger.D($"{caller} REQUEST : {request?.ToString()} -> | {(int?)sw?.ElapsedMilliseconds}ms | RESPONSE: {response}", "1099");
        }
    }
}

/*
 * Contract that supplies an HttpClientHandler and answers a yes-or-no check on an object.
 */
using System.Net.Http;

namespace ApiService.Services
{
    public interface INativeHttpMessageHandler
    {
        HttpClientHandler GetClientHandler();
        bool ObjectAsClientHandler( object message );
    }
}

using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace ZalroVel
{
    /// <summary>
    /// Base of the web-service clients. Each call points Client at its own base address before
    /// it posts, so one instance can serve both the API root and a school's service.
    /// </summary>
    public class BaseData
    {
        public BaseData()
        {
            Client = new ServiceClient();
        }

        public ServiceClient Client { get; private set; }
    }

    /// <summary>
    /// Posts to addresses relative to a base address that may change between posts, which
    /// HttpClient itself refuses once it has sent a request.
    /// </summary>
    public class ServiceClient
    {
        private static readonly HttpClient http = new HttpClient();

        public Uri BaseAddress { get; set; }

        public Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent content)
        {
            return http.PostAsync(new Uri(BaseAddress, requestUri), content);
        }
    }

    /// <summary>
    /// Base of every request sent to the web services.
    /// </summary>
    public class SecureRequest
    {
    }
}

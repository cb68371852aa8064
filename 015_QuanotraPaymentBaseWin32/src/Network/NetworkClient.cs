using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Payment.Base.Network;
using RestSharp;

namespace Quanotra.Payment.Base.Win32.Network
{
    /// <summary>
    /// Quanotra implementation of the INetworkClient.
    /// </summary>
    internal class NetworkClient : INetworkClient
    {
        /// <summary>
        /// Send content serialized to JSON in the content of a HTTP PUT request.
        /// </summary>
        public Task<HttpStatusCode> SendJsonAsync(string url, object content, CancellationToken token, int timeout = -1)
        {
            var request = new RestRequest(Method.PUT)
            {
                RequestFormat = DataFormat.Json,
                JsonSerializer = new JsonNetSerializer()
            };

            // The body is serialized by the JsonNetSerializer set above, so enums go out as names
            // and null properties are left out.
            request.AddBody(content);
            return this.SendRequestAsync(url, request, token, timeout);
        }

        /// <summary>
        /// Send a HTTP GET request.
        /// </summary>
        public Task<HttpStatusCode> SendGetRequestAsync(string url, CancellationToken token, int timeout = -1)
        {
            var request = new RestRequest(Method.GET);
            return this.SendRequestAsync(url, request, token, timeout);
        }

        /// <summary>
        /// Send a HTTP request.
        /// The request time out is only applied if <paramref name="timeout"/> is
        /// a value larger than 0. The unit is millisecond.
        /// </summary>
        private async Task<HttpStatusCode> SendRequestAsync(string url, RestRequest request, CancellationToken token, int timeout)
        {
            // The full URL serves as the client base URL, and the request adds no resource path.
            var client = new RestClient(url);
            // A timeout of zero or less keeps RestSharp's default timeout.
            if (timeout > 0)
            {
                request.Timeout = timeout;
            }

            var response = await client.ExecuteTaskAsync(request, token);

            // Only the status code is returned; the body is discarded, and transport failures may
            // show up as status code 0 rather than as an exception.
            return response.StatusCode;
        }
    }
}

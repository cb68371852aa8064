/*
 * Sends HTTP requests through RestSharp and reports only the resulting status code. Both the PUT
 * with a JSON body and the plain GET go through SendRequestAsync.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Payment.Base.Network;
using RestSharp;

namespace Quanotra.Payment.Base.Implementation.Network
{
    internal class NetworkClient : INetworkClient
    {
        public Task<HttpStatusCode> SendJsonAsync(string url, object content, CancellationToken token,
            int timeout = -1)
        {
            var request = new RestRequest(Method.PUT);
            request.RequestFormat = DataFormat.Json;
            // JsonNetSerializer writes enums as strings and leaves out null properties.
            request.JsonSerializer = new JsonNetSerializer();
            request.AddBody(content);
            return this.SendRequestAsync(url, request, token, timeout);
        }

        public Task<HttpStatusCode> SendGetRequestAsync(string url, CancellationToken token, int timeout = -1)
        {
            var request = new RestRequest(Method.GET);
            return this.SendRequestAsync(url, request, token, timeout);
        }

        private async Task<HttpStatusCode> SendRequestAsync(string url, RestRequest request,
            CancellationToken token, int timeout)
        {
            // A new client is made for each request, with the full URL as its base address; the
            // response body is discarded.
            var client = new RestClient(url);

            // Zero or negative timeouts, including the default -1, leave RestSharp's own timeout
            // in place.
            if (timeout > 0)
            {
                request.Timeout = timeout;
            }

            var response = await client.ExecuteTaskAsync(request, token);

            return response.StatusCode;
        }
    }
}

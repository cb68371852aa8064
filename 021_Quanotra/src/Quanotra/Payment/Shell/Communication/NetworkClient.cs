/*
 * Sends a PUT with a JSON body, or a GET, to a URL and reports only whether the answer was 200 OK.
 * Both public methods build a RestRequest and pass it to SendRequestAsync, which creates a new
 * RestClient for each call.
 */
using RestSharp;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Payment.Shell.Communication
{
    class NetworkClient
    {
        public static Task<bool> SendJsonAsync(string url, object content, CancellationToken token, int timeout = -1)
        {
            var request = new RestRequest(Method.PUT);
            request.RequestFormat = DataFormat.Json;
            request.JsonSerializer = new JsonNetSerializer();
            request.AddBody(content);

            return SendRequestAsync(url, request, token, timeout);
        }

        public static Task<bool> SendGetRequestAsync(string url, CancellationToken token, int timeout = -1)
        {
            var request = new RestRequest(Method.GET);

            return SendRequestAsync(url, request, token, timeout);
        }

        private static async Task<bool> SendRequestAsync(string url, RestRequest request, CancellationToken token, int timeout)
        {
            var client = new RestClient(url);

            // A zero or negative timeout, including the default -1, leaves the request's own
            // timeout unchanged.
            if (timeout > 0)
            {
                request.Timeout = timeout;
            }

            var response = await client.ExecuteTaskAsync(request, token);

            // Any other status, such as 201 Created or 204 No Content, gives false.
            return response.StatusCode == System.Net.HttpStatusCode.OK;
        }
    }
}

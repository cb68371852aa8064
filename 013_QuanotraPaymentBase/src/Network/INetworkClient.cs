/*
 * Contract for sending JSON and GET requests asynchronously, each returning the HTTP status code;
 * timeout defaults to -1.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Payment.Base.Network
{
    public interface INetworkClient
    {
        Task<HttpStatusCode> SendJsonAsync(string url, object content, CancellationToken token, int timeout = -1);

        Task<HttpStatusCode> SendGetRequestAsync(string url, CancellationToken token, int timeout = -1);
    }
}

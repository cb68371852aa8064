/*
 * Sends a byte payload as an HTTP POST and returns the response body as bytes, using one shared
 * instance reached through Instance. PostAsync sets the method, an optional timeout, the content
 * type and the length. It then logs the target URL, ties the cancellation token to aborting the
 * request, writes the body and reads the whole response into memory.
 */
namespace Quanotra.Payment.Transmission.Implementation.Communication
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using Quanotra.Payment.Base;
    using Quanotra.Payment.Base.Config;
    using Quanotra.Payment.Storage.Log;

    internal class RequestSubmitter
    {
        public async Task<byte[]> PostAsync(IUserConfig config, string url, string contentType, byte[] postData, CancellationToken token, int timeout = -1)
        {
            var uri = new Uri(url);
            var request = (HttpWebRequest) WebRequest.Create(uri);
            request.Method = "POST";
            // Zero or negative values, including the default -1, leave the request's own default
            // timeout in place.
            if (timeout > 0)
            {
                request.Timeout = timeout;
            }

            request.ContentType = contentType;
            request.ContentLength = postData.Length;
            InterfaceProvider.Provide<ILogger>().WriteLine(config, string.Format(CultureInfo.InvariantCulture, "Transmission::Submitter - Sending post request to url {0}", url));
            // Cancelling the token aborts the request, so a cancellation shows up as a failure of
            // whichever stream or response call is pending at that moment.
            token.Register(() => request.Abort());

            using (var writeStream = await request.GetRequestStreamAsync())
            {
                await writeStream.WriteAsync(postData, 0, postData.Length);
            }

            using (var response = (HttpWebResponse) await request.GetResponseAsync().ConfigureAwait(false))
            {
                // Only 200 and 202 return a body. Any other status that reaches this point throws
                // below, for example 204 No Content.
                if ((response.StatusCode == HttpStatusCode.OK) ||
                    (response.StatusCode == HttpStatusCode.Accepted))
                {
                    // The reader only owns and disposes the response stream. The bytes are copied
                    // from its base stream without decoding.
                    using (var responseReader = new StreamReader(response.GetResponseStream()))
                    using (var memoryStream = new MemoryStream())
                    {
                        responseReader.BaseStream.CopyTo(memoryStream);
                        return memoryStream.ToArray();
                    }
                }

                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "The server rejected the request with status code {0}", response.StatusCode));
            }
        }

        public static RequestSubmitter Instance
        {
            get
            {
                if (RequestSubmitter.instance == null)
                {
                    RequestSubmitter.instance = new RequestSubmitter();
                }

                return RequestSubmitter.instance;
            }
        }

        private RequestSubmitter()
        {
        }

        private static RequestSubmitter instance;
    }
}

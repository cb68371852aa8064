/*
 * Posts a byte payload to a URI over HTTP and returns the response body as text. Upload is the
 * overridable entry point, and its base form returns an empty string.
 */
using System.IO;
using System.Net;

namespace Gardemex.Tools.Billing.Shared.Network
{
    public class ServiceWebClient
    {
        public virtual string Upload(string data)
        {
            return "";
        }

        protected string Send(string uri, byte[] data, string charset)
        {
            var request = WebRequest.Create(uri) as HttpWebRequest;
            request.KeepAlive = false;
            request.Timeout = 120000; // 2 minutes
            request.ProtocolVersion = HttpVersion.Version10;
            request.Method = "POST";
            request.ContentType = $"text/html; charset={charset}";
            // Must equal the number of bytes written below, or the request fails.
            request.ContentLength = data.Length;

            // write the request
            var stream = request.GetRequestStream();
            stream.Write(data, 0, data.Length);
            stream.Close();

            // get the response; closing it frees the connection for the next request
            using (var response = request.GetResponse())
            {
                var streamReader = new StreamReader(response.GetResponseStream());

                // Decoded by StreamReader's default UTF-8 detection, whatever charset was
                // announced.
                return streamReader.ReadToEnd();
            }
        }
    }
}

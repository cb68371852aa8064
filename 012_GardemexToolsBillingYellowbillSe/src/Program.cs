/*
 * Serves JSON over HTTP: each request body is read as UTF-8 and deserialized into a NetworkMsg.
 * That message is handed to a new CmdDispatcher, and the returned NetworkMsg is serialized as the
 * response. Requests are handled one at a time on the calling thread, and the loop has no exit
 * condition.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using Gardemex.Tools.Billing.Yellowbill.Connector;

namespace Gardemex.Tools.Billing.Yellowbill.Server
{
    /// <summary>
    /// Relay between the billing engines and the e-billing service: each POST to the listen prefix
    /// (appSettings key "ListenPrefix") carries one JSON NetworkMsg from YellowbillClient, which is
    /// dispatched and answered with the reply message as JSON.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Logger.Initialize("server", true);

            // Without the key the listener binds only to the loopback interface.
            var prefix = ConfigurationManager.AppSettings["ListenPrefix"] ?? "http://127.0.0.1:8080/yellowbillserver/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Logger.WriteLine("Listening on {0}", prefix);

            var serializer = new JavaScriptSerializer();
            while (true)
            {
                var context = listener.GetContext();
                NetworkMsg reply;
                try
                {
                    string json;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        json = reader.ReadToEnd();
                    }
                    var query = serializer.Deserialize<NetworkMsg>(json);
                    reply = new CmdDispatcher().Dispatch(query);
                    Logger.WriteLine("{0}: {1} {2}", query.Command, reply.Status, reply.ErrorMsg);
                }
                catch (Exception e)
                {
                    // Any failure in reading, parsing or dispatching becomes a StatusNotOk reply
                    // carrying the exception message, so the client still receives JSON and the
                    // loop keeps serving.
                    Logger.WriteLine(e);
                    reply = new NetworkMsg {Status = NetworkMsg.StatusNotOk, ErrorMsg = e.Message};
                }

                // ContentLength64 is the UTF-8 byte count, not the character count, and it is set
                // before the first write to the output stream.
                var packet = Encoding.UTF8.GetBytes(serializer.Serialize(reply));
                context.Response.ContentType = "text/html; charset=utf-8";
                context.Response.ContentLength64 = packet.Length;
                context.Response.OutputStream.Write(packet, 0, packet.Length);
                context.Response.Close();
            }
        }
    }
}

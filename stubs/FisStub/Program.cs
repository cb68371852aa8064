// Stand-in for the Swiss Post FIS debt claim delivery service
// (FisInterfaceSvc/DebtClaimDeliveryRequest.aspx) that FisClient posts to. It takes the POSTed
// base64 claim, checks that it parses and carries a signature, keeps it as
// <folder>/<TransactionID>.xml and answers <Envelope><Response><ReasonCode> in base64: 0 accepted,
// -1 not a claim, -2 no signature, -3 TransactionID already delivered.
// Usage: FisStub.exe <port> <folder>; point the FisTestUrl (or FisProductionUrl) setting at
// http://127.0.0.1:<port>/FisInterfaceSvc/DebtClaimDeliveryRequest.aspx
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace FisStub
{
	public static class Program
	{
		static readonly XNamespace Dsig = "http://www.w3.org/2000/09/xmldsig#";

		public static void Main(string[] args)
		{
			Start(int.Parse(args[0]), args[1]);
			Console.WriteLine("FIS stand-in listening on http://127.0.0.1:{0}/ (Ctrl-C to quit)", args[0]);
			Thread.Sleep(Timeout.Infinite);
		}

		public static HttpListener Start(int port, string folder)
		{
			Directory.CreateDirectory(folder);
			var listener = new HttpListener();
			listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
			listener.Start();
			new Thread(() =>
			{
				while (true)
				{
					HttpListenerContext context;
					try
					{
						context = listener.GetContext();
					}
					catch (Exception)
					{
						return;
					}
					string body;
					using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
					{
						body = reader.ReadToEnd();
					}
					var reply = "<Envelope><Response><ReasonCode>" + Check(body, folder) + "</ReasonCode></Response></Envelope>";
					var bytes = Encoding.UTF8.GetBytes(Convert.ToBase64String(Encoding.UTF8.GetBytes(reply)));
					context.Response.ContentType = "text/html; charset=utf-8";
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
					context.Response.Close();
				}
			}) { IsBackground = true }.Start();
			return listener;
		}

		static string Check(string body, string folder)
		{
			string xml;
			XDocument claim;
			try
			{
				xml = Encoding.UTF8.GetString(Convert.FromBase64String(body.Trim()));
				claim = XDocument.Parse(xml);
			}
			catch (Exception)
			{
				return "-1";
			}
			var transactionId = claim.Root.Elements("Body").Elements("DeliveryInfo").Elements("TransactionID").Select(e => e.Value).FirstOrDefault();
			if (claim.Root.Name != "Envelope" || string.IsNullOrEmpty(transactionId) || transactionId.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
			{
				return "-1";
			}
			var signature = claim.Root.Element(Dsig + "Signature");
			if (signature == null || string.IsNullOrWhiteSpace((string)signature.Element(Dsig + "SignatureValue")))
			{
				return "-2";
			}
			var path = Path.Combine(folder, transactionId + ".xml");
			if (File.Exists(path))
			{
				return "-3";
			}
			File.WriteAllText(path, xml, Encoding.UTF8);
			return "0";
		}
	}
}

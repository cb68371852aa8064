// Stand-in for the SIX Paynet document web service (DWS) that PaynetClient calls: SOAP 1.1,
// document/literal, bare, in the namespace of PaynetDocumentWebService (reply element
// <SOAPAction>Result). takeShipment keeps the content as <folder>/<ShipmentID>.xml (state
// checkedIn) and answers the new ShipmentID; getShipmentList
// gives the shipments in the requested states; getShipmentContent gives the processing report of
// a shipment (XML-FSCM-CONTRL-2003A, OK when the content is an XML-FSCM-INVOICE-2003A with an
// IC-Ref) and marks it downloaded; confirmShipmentReceipt marks it confirmed. A wrong user or
// password gets a fault whose detail starts with 2150ur.
// Usage: PaynetStub.exe <port> <folder> <user> <password>; point the PaynetTestUrl (or
// PaynetProductionUrl) setting at http://127.0.0.1:<port>/DWS/DWS
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace PaynetStub
{
	public static class Program
	{
		static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
		static readonly XNamespace Dws = "http://www.paynet.ch/DWS";

		public static void Main(string[] args)
		{
			Start(int.Parse(args[0]), args[1], args[2], args[3]);
			Console.WriteLine("Paynet stand-in listening on http://127.0.0.1:{0}/ (Ctrl-C to quit)", args[0]);
			Thread.Sleep(Timeout.Infinite);
		}

		public static HttpListener Start(int port, string folder, string user, string password)
		{
			Directory.CreateDirectory(folder);
			var states = new Dictionary<string, string>();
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
					XElement reply;
					try
					{
						var request = XDocument.Load(context.Request.InputStream).Root.Element(Soap + "Body").Elements().First();
						var auth = request.Element(Dws + "Authorization");
						if (auth == null || (string)auth.Element(Dws + "UserName") != user || (string)auth.Element(Dws + "Password") != password)
						{
							throw new UnauthorizedAccessException("2150ur User not authorized");
						}
						reply = Handle(request, Dws + (context.Request.Headers["SOAPAction"] ?? "").Trim('"') + "Result", folder, states);
						context.Response.StatusCode = 200;
					}
					catch (Exception e)
					{
						reply = new XElement(Soap + "Fault",
							new XElement("faultcode", "soap:Client"),
							new XElement("faultstring", e.Message),
							new XElement("detail", e.Message));
						context.Response.StatusCode = 500;
					}
					var bytes = Encoding.UTF8.GetBytes(new XDocument(new XElement(Soap + "Envelope",
						new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", reply))).ToString());
					context.Response.ContentType = "text/xml; charset=utf-8";
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
					context.Response.Close();
				}
			}) { IsBackground = true }.Start();
			return listener;
		}

		static XElement Handle(XElement request, XName replyName, string folder, Dictionary<string, string> states)
		{
			var id = (string)request.Element(Dws + "ShipmentID");
			if (request.Name.LocalName != "ShipmentDeliveryMsg" && request.Name.LocalName != "ShipmentListMsg" && (id == null || !states.ContainsKey(id)))
			{
				throw new ArgumentException("2400 Unknown shipment " + id);
			}
			switch (request.Name.LocalName)
			{
				case "ShipmentDeliveryMsg":
					id = Guid.NewGuid().ToString("N");
					File.WriteAllBytes(Path.Combine(folder, id + ".xml"), Convert.FromBase64String((string)request.Element(Dws + "Content")));
					states[id] = "checkedIn";
					return new XElement(replyName, new XElement(Dws + "ShipmentID", id));

				case "ShipmentListMsg":
					var wanted = request.Elements(Dws + "ShipmentState").Select(e => e.Value).ToList();
					return new XElement(replyName, states.Where(s => wanted.Contains(s.Value))
						.Select(s => new XElement(Dws + "Shipment", new XElement(Dws + "ShipmentID", s.Key))));

				case "ShipmentContentMsg":
					states[id] = "downloaded";
					var report = Encoding.UTF8.GetBytes(Report(Path.Combine(folder, id + ".xml")).ToString());
					return new XElement(replyName,
						new XElement(Dws + "Content", new XAttribute("encoding", "UTF-8"), Convert.ToBase64String(report)));

				case "ShipmentConfirmationMsg":
					states[id] = "confirmed";
					return new XElement(replyName, new XElement(Dws + "ShipmentID", id));

				default:
					throw new ArgumentException("Unknown operation " + request.Name.LocalName);
			}
		}

		/// <summary>
		/// Processing report of a delivered document: OK for an invoice with an interchange reference.
		/// </summary>
		static XDocument Report(string path)
		{
			string icRef = null;
			string error = null;
			try
			{
				var invoice = XDocument.Load(path).Root;
				icRef = (string)invoice.Element("INTERCHANGE")?.Element("IC-Ref");
				if (invoice.Name != "XML-FSCM-INVOICE-2003A" || invoice.Element("INVOICE") == null || string.IsNullOrEmpty(icRef))
				{
					error = "Not an XML-FSCM-INVOICE-2003A invoice with IC-Ref";
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			var contrl = new XElement("CONTRL", new XAttribute("Action-Code", error == null ? "OK" : "NOK"), new XElement("IC-Ref", icRef));
			if (error != null)
			{
				contrl.Add(new XElement("ERROR-INFO", new XElement("Error-Code", "100"), new XElement("Error-Text", error)));
			}
			return new XDocument(new XElement("XML-FSCM-CONTRL-2003A", contrl));
		}
	}
}

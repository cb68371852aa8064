// Stand-in for the yellowworld e-bill B2B web services (UploadInvoice.asmx, DownloadInvoice.asmx and
// BillerDownloadServices.asmx at https://ebill.yellowworld.ch/B2BWebServices/), as called by the
// Yellowbill relay server (012). SOAP 1.1 wrapped literal in the namespace http://www.yellowworld.ch,
// checked against the WS-Security username token. Start: YellowbillB2BStub.exe <prefix> <user> <password>,
// e.g. "mono YellowbillB2BStub.exe http://127.0.0.1:8081/ user secret". Everything is kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace YellowbillB2BStub
{
	internal sealed class Entry
	{
		public string Kind;
		public string BillerId;
		public string EBillAccountId;
		public string TransactionId;
		public string FileType;
		public string FileName;
		public DateTime Date;
		public byte[] Data;
		public bool BillerFetched;
		public bool PayerFetched;

		/// <summary>The type a payer sees: invoice XML is delivered as signed XML.</summary>
		public string PayerFileType
		{
			get { return FileType == "XML" ? "RGXMLSIG" : FileType; }
		}
	}

	public static class Program
	{
		private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
		private static readonly XNamespace Yw = "http://www.yellowworld.ch";
		private static readonly List<Entry> Entries = new List<Entry>();
		private static string user;
		private static string password;

		public static void Main(string[] args)
		{
			user = args[1];
			password = args[2];
			var listener = new HttpListener();
			listener.Prefixes.Add(args[0]);
			listener.Start();
			Console.WriteLine("Listening on " + args[0]);

			while (true)
			{
				var context = listener.GetContext();
				string reply;
				try
				{
					var request = XDocument.Load(context.Request.InputStream);
					reply = Handle(request).ToString(SaveOptions.DisableFormatting);
					context.Response.StatusCode = 200;
				}
				catch (Exception e)
				{
					reply = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap),
						new XElement(Soap + "Body", new XElement(Soap + "Fault",
							new XElement("faultcode", "soap:Client"),
							new XElement("faultstring", e.Message)))).ToString(SaveOptions.DisableFormatting);
					context.Response.StatusCode = 500;
				}
				Console.WriteLine("{0} {1}", context.Request.Url.AbsolutePath, context.Response.StatusCode);
				var bytes = new UTF8Encoding(false).GetBytes(reply);
				context.Response.ContentType = "text/xml; charset=utf-8";
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
		}

		private static XElement Handle(XDocument request)
		{
			var token = request.Descendants().FirstOrDefault(e => e.Name.LocalName == "UsernameToken");
			if (token == null
				|| (string) token.Elements().FirstOrDefault(e => e.Name.LocalName == "Username") != user
				|| (string) token.Elements().FirstOrDefault(e => e.Name.LocalName == "Password") != password)
			{
				throw new Exception("The security token could not be authenticated or authorized");
			}

			var op = request.Root.Element(Soap + "Body").Elements().First();
			var name = op.Name.LocalName;
			object result;
			switch (name)
			{
				case "UploadFiles":
					result = Upload(op);
					break;
				case "GetInvoiceList":
					result = Reports(Biller(op, "invoice"), e => e.FileType);
					break;
				case "GetInvoice":
					result = Files(Biller(op, "invoice").Where(e => e.Date.Date == Date(op, "DeliveryDate").Date), false);
					break;
				case "GetProcessProtocolList":
				case "GetRegistrationList":
					result = Biller(op, name == "GetRegistrationList" ? "registration" : "protocol")
						.Select(e => new XElement(Yw + "ProtocolReport", new XElement(Yw + "CreateDate", Xml(e.Date)), new XElement(Yw + "FileType", e.FileType)));
					break;
				case "GetProcessProtocol":
				case "GetRegistration":
					result = Files(Biller(op, name == "GetRegistration" ? "registration" : "protocol").Where(e => e.Date == Date(op, "CreateDate")), false);
					break;
				case "GetInvoiceListWithIDs":
					result = Payer(op, Bool(op, "ArchiveData")).Select(e => new XElement(Yw + "InvoiceReportWithID",
						new XElement(Yw + "BillerID", e.BillerId), new XElement(Yw + "TransactionID", e.TransactionId),
						new XElement(Yw + "DeliveryDate", Xml(e.Date.Date)), new XElement(Yw + "FileType", e.PayerFileType)));
					break;
				case "GetOpenList":
				case "GetArchiveList":
					result = Reports(Payer(op, name == "GetArchiveList"), e => e.PayerFileType);
					break;
				case "GetInvoiceByID":
					var file = Payer(op, null).FirstOrDefault(e => e.BillerId == Text(op, "BillerID")
						&& e.TransactionId == Text(op, "TransactionID") && e.PayerFileType == Text(op, "FileType"));
					if (file == null)
					{
						throw new Exception("Invoice not found");
					}
					result = Files(new[] { file }, true).Single().Elements();
					break;
				case "GetInvoices":
				case "GetInvoicesArchive":
				case "GetPDF":
				case "GetPDFArchive":
					var type = name.StartsWith("GetPDF") ? "PDF" : "XML";
					result = Files(Payer(op, name.EndsWith("Archive"))
						.Where(e => e.FileType == type && e.Date.Date == Date(op, "DeliveryDate").Date), true);
					break;
				default:
					throw new Exception("Unknown operation: " + name);
			}

			return new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap),
				new XElement(Soap + "Body", new XElement(Yw + (name + "Response"), new XElement(Yw + (name + "Result"), result))));
		}

		/// <summary>
		/// Keeps every accepted invoice, a process protocol of the call and a registration for each
		/// new e-bill account; answers the files that were not processed, with the reason in the
		/// protocol.
		/// </summary>
		private static IEnumerable<XElement> Upload(XElement op)
		{
			var billerId = Text(op, "BillerID");
			var now = Now();
			var protocol = new XElement("ProcessProtocol", new XAttribute("BillerID", billerId));
			var refused = new List<XElement>();
			var accepted = new List<Entry>();
			foreach (var invoice in op.Element(Yw + "invoices").Elements(Yw + "Invoice"))
			{
				var entry = new Entry
				{
					Kind = "invoice",
					BillerId = billerId,
					TransactionId = Text(invoice, "TransactionID"),
					FileType = Text(invoice, "FileType"),
					Date = now,
					Data = Convert.FromBase64String(Text(invoice, "Data") ?? "")
				};
				entry.FileName = billerId + "_" + entry.TransactionId + "." + (entry.FileType ?? "").ToLowerInvariant();
				var reason = Check(entry, accepted);
				protocol.Add(new XElement("Invoice", new XAttribute("TransactionID", entry.TransactionId ?? ""),
					new XAttribute("FileType", entry.FileType ?? ""), new XAttribute("Status", reason == null ? "OK" : "Refused"), reason));
				if (reason == null)
				{
					accepted.Add(entry);
				}
				else
				{
					refused.Add(new XElement(Yw + "NotProcessedInvoice", new XElement(Yw + "FileType", entry.FileType),
						new XElement(Yw + "TransactionID", entry.TransactionId)));
				}
			}

			foreach (var entry in accepted.Where(e => e.FileType == "XML"))
			{
				if (!Entries.Any(e => e.Kind == "registration" && e.BillerId == billerId && e.EBillAccountId == entry.EBillAccountId))
				{
					Entries.Add(new Entry { Kind = "registration", BillerId = billerId, EBillAccountId = entry.EBillAccountId, FileType = "XML", Date = now,
						FileName = billerId + "_" + entry.EBillAccountId + "_registration.xml",
						Data = Encoding.UTF8.GetBytes(new XElement("Registration", new XElement("BillerID", billerId),
							new XElement("eBillAccountID", entry.EBillAccountId)).ToString()) });
				}
			}
			Entries.AddRange(accepted);
			Entries.Add(new Entry { Kind = "protocol", BillerId = billerId, FileType = "XML", Date = now,
				FileName = billerId + "_protocol_" + Entries.Count + ".xml", Data = Encoding.UTF8.GetBytes(protocol.ToString()) });
			return refused;
		}

		/// <summary>The reason why an invoice file is refused, or null.</summary>
		private static string Check(Entry entry, List<Entry> accepted)
		{
			if (entry.TransactionId == null || entry.TransactionId.Length != 10 || !entry.TransactionId.All(char.IsDigit))
			{
				return "TransactionID must have 10 digits";
			}
			if (Entries.Concat(accepted).Any(e => e.Kind == "invoice" && e.BillerId == entry.BillerId
				&& e.TransactionId == entry.TransactionId && e.FileType == entry.FileType))
			{
				return "TransactionID already delivered";
			}
			switch (entry.FileType)
			{
				case "XML":
					XDocument xml;
					try
					{
						xml = XDocument.Load(new MemoryStream(entry.Data));
					}
					catch (XmlException e)
					{
						return "Invalid XML: " + e.Message;
					}
					var delivery = xml.Descendants("DeliveryInfo").FirstOrDefault();
					if (delivery == null || (string) delivery.Element("BillerID") != entry.BillerId
						|| (string) delivery.Element("TransactionID") != entry.TransactionId)
					{
						return "DeliveryInfo does not match BillerID and TransactionID";
					}
					entry.EBillAccountId = (string) delivery.Element("eBillAccountID");
					return string.IsNullOrEmpty(entry.EBillAccountId) ? "Unknown eBillAccountID" : null;
				case "PDF":
					var invoice = Entries.Concat(accepted).FirstOrDefault(e => e.Kind == "invoice" && e.FileType == "XML"
						&& e.BillerId == entry.BillerId && e.TransactionId == entry.TransactionId);
					if (invoice == null)
					{
						return "No XML invoice for this PDF";
					}
					entry.EBillAccountId = invoice.EBillAccountId;
					return Encoding.ASCII.GetString(entry.Data.Take(4).ToArray()) == "%PDF" ? null : "Invalid PDF";
				default:
					return "Unknown file type";
			}
		}

		/// <summary>The biller's entries of one kind, open (not yet downloaded) or archived.</summary>
		private static IEnumerable<Entry> Biller(XElement op, string kind)
		{
			var archive = Bool(op, "ArchiveData");
			return Entries.Where(e => e.Kind == kind && e.BillerId == Text(op, "BillerID") && e.BillerFetched == archive).ToList();
		}

		/// <summary>The invoices sent to the e-bill account, open, archived or (null) both.</summary>
		private static IEnumerable<Entry> Payer(XElement op, bool? archive)
		{
			return Entries.Where(e => e.Kind == "invoice" && e.EBillAccountId == Text(op, "eBillAccountID")
				&& (archive == null || e.PayerFetched == archive)).ToList();
		}

		private static IEnumerable<XElement> Reports(IEnumerable<Entry> entries, Func<Entry, string> type)
		{
			return entries.GroupBy(e => new { e.Date.Date, Type = type(e) }).Select(g => new XElement(Yw + "Report",
				new XElement(Yw + "DeliveryDate", Xml(g.Key.Date)), new XElement(Yw + "FileType", g.Key.Type), new XElement(Yw + "Count", g.Count())));
		}

		/// <summary>The files, which from now on count as downloaded by the payer or the biller.</summary>
		private static IEnumerable<XElement> Files(IEnumerable<Entry> entries, bool payer)
		{
			var files = new List<XElement>();
			foreach (var e in entries)
			{
				if (payer)
				{
					e.PayerFetched = true;
				}
				else
				{
					e.BillerFetched = true;
				}
				files.Add(new XElement(Yw + "DownloadFile", new XElement(Yw + "Data", Convert.ToBase64String(e.Data)), new XElement(Yw + "Filename", e.FileName)));
			}
			return files;
		}

		private static string Text(XElement op, string name)
		{
			return (string) op.Element(Yw + name);
		}

		private static bool Bool(XElement op, string name)
		{
			return XmlConvert.ToBoolean(Text(op, name));
		}

		private static DateTime Date(XElement op, string name)
		{
			return XmlConvert.ToDateTime(Text(op, name), XmlDateTimeSerializationMode.Local);
		}

		private static string Xml(DateTime date)
		{
			return XmlConvert.ToString(date, XmlDateTimeSerializationMode.Local);
		}

		private static DateTime Now()
		{
			var now = DateTime.Now;
			return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, DateTimeKind.Local);
		}
	}
}

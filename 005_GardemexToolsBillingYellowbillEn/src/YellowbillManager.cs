/*
 * Turns invoice files on disk into upload payloads and sends billing commands through a network
 * message. CreateInvoiceList passes each path to CreateInvoice. CreateInvoice checks the file name
 * against the stored biller ID and then reads PDF or XML bytes. For the GardemexXml source, the
 * file's lines are wrapped in a fixed envelope, country tags are normalized, ampersands are
 * escaped, a debug copy is written and the result is schema-validated. The short service methods
 * fill in the stored credentials and call the full overloads. These build a NetworkMsg with a
 * command name and pass it to DispatchMessage, which sends it through YellowbillServerMono.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Reflection;
using Gardemex.Tools.Billing.Shared.Exception;
using Gardemex.Tools.Billing.Yellowbill.Connector;
using Gardemex.Tools.Billing.Yellowbill.Connector.B2B;
using Gardemex.Tools.Billing.Shared.Core;

namespace Gardemex.Tools.Billing.Yellowbill.Engine
{
	/// <summary>
	/// Holds one set of credentials and a biller ID, fixed at construction and read-only
	/// afterwards.
	/// </summary>
	public class YellowbillManager
	{
		#region Properties

		/// <summary>
		/// Stored as given, with no null or format check; the short overloads below send these on
		/// every call.
		/// </summary>
		private readonly string username;
		private readonly string password;
		private readonly string billerId;

		public string Username
		{
			get { return this.username; }
		}

		public string Password
		{
			get { return this.password; }
		}

		public string BillerID
		{
			get { return this.billerId; }
		}

		#endregion

		public YellowbillManager(string username, string password, string billerId)
		{
			this.username = username;
			this.password = password;
			this.billerId = billerId;
		}

		#region Yellowbill Mail Invoice

		/// <summary>
		/// Paths are handled in order. Any exception from CreateInvoice escapes, and the partly
		/// filled list is discarded. No paths gives an empty list.
		/// </summary>
		public IList<InvoiceWrapper> CreateInvoiceList(InvoiceSourceWrapper source, params string[] paths)
		{
			List<InvoiceWrapper> invoices = new List<InvoiceWrapper>();
			foreach (string path in paths)
			{
				this.CreateInvoice(invoices, path, source);
			}
			return invoices;
		}

		/// <summary>
		/// Expects names like "&lt;billerId&gt;_&lt;transactionId&gt;.&lt;ext&gt;". For
		/// "1234_5678.xml", FileType is "XML", TransactionID is "5678" and "1234" must equal
		/// billerId. A name with no '_' or no extension throws IndexOutOfRangeException here,
		/// before the biller check.
		/// </summary>
		public void CreateInvoice(List<InvoiceWrapper> invoices, string path, InvoiceSourceWrapper source)
		{
			InvoiceWrapper invoice = new InvoiceWrapper();

			FileInfo fileInfo = new FileInfo(path);
			invoice.FileType = fileInfo.Extension.Split('.')[1].ToUpper();
			// Only the text between the first '_' and the next '.' is kept, so "1234_56.78.xml"
			// gives "56".
			invoice.TransactionID =  fileInfo.Name.Split('_')[1].Split('.')[0];

			// Ordinal, case-sensitive comparison of the part before the first underscore.
			if (fileInfo.Name.Split('_')[0] != this.billerId)
			{
				throw new ApplicationException("Invalid invoice file: biller ID mismatch");
			}

			// FileType was upper-cased, so ".xml" and ".XML" both match here.
			switch (invoice.FileType)
			{
				case "XML":
					invoice.Data = GetXmlFile(fileInfo.FullName, source);
					break;
				case "PDF":
					invoice.Data = GetBinaryFile(fileInfo.FullName);
					break;
				default:
					throw new ApplicationException(string.Format("Invalid file type: {0} not supported", invoice.FileType));
			}

			// Data is null only when GetBinaryFile finds no file, and then the invoice is dropped
			// without an error.
			if (invoice.Data != null)
			{
				invoices.Add(invoice);
			}
		}

		/// <summary>
		/// NativeXml files are sent byte for byte. GardemexXml files are rewritten and validated
		/// first.
		/// </summary>
		static private byte[] GetXmlFile(string path, InvoiceSourceWrapper source)
		{
			switch (source)
			{
				case InvoiceSourceWrapper.NativeXml: return GetBinaryFile(path);
				case InvoiceSourceWrapper.GardemexXml: return GetIsoXmlFile(path);
				default: throw new ApplicationException(string.Format("Invalid source type: {0} not supported", source.ToString()));
			}
		}

		/// <summary>
		/// Returns null rather than throwing when the file does not exist. The length is cast to
		/// int, so a single read is assumed to cover the whole file.
		/// </summary>
		static private byte[] GetBinaryFile(string fileName)
		{
			if (File.Exists(fileName))
			{
				using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
				using (BinaryReader br = new BinaryReader(fs))
				{
					return br.ReadBytes((int)fs.Length);
				}
			}			
			return null;
		}

		/// <summary>
		/// Builds the upload document line by line: envelope header, then every line of the input,
		/// then the closing trailer. Because the header supplies the XML declaration and root, an
		/// input that carries its own declaration would end up mid-document and fail validation.
		/// </summary>
		static private byte[] GetIsoXmlFile(string fileName)
		{
			List<string> xmlBuffer = new List<string>();
			xmlBuffer.AddRange(GetYellowbillHeader());
			// The input is decoded as Latin-1 and later re-encoded as UTF-8, which matches the
			// encoding the header declares.
			using (StreamReader sr = new StreamReader(fileName, Encoding.GetEncoding("iso-8859-1")))
			{
				while (true)
				{
					string buffer = sr.ReadLine();
					if (buffer == null)
					{
						break;
					}
					xmlBuffer.Add(buffer);
				}
			}
			xmlBuffer.AddRange(GetYellowbillTrailer());

			StringBuilder changedXml = new StringBuilder();
			foreach (string line in xmlBuffer)
			{
				// Trimming removes indentation so the exact-text checks below can match. They only
				// match when an element sits alone on its line.
				string changedLine = line.Trim();

				// check for common errors
				if (changedLine == "<EBillAccountID></EBillAccountID>")
				{
					// Only this exact empty pair is caught here. Other empty forms are left to
					// schema validation.
					throw new FormatException("Missing EBillAccountID in XML file");
				}

				// fix country code
				if (changedLine.StartsWith("<Country>") && changedLine.EndsWith("</Country>"))
				{
					// Only lines that both open and close a Country element reach FixCountry.
					changedLine = FixCountry(changedLine);
				}

				// Every ampersand is escaped, including those already written as entities: "&amp;"
				// becomes "&amp;amp;". This runs on header lines too, which contain none.
				changedXml.Append(changedLine.Replace("&", "&amp;"));
				// Lines are re-joined with '\n', whatever line endings the input had.
				changedXml.Append('\n');
			}

			var xmlContent = changedXml.ToString();

			// Create B2C upload file in the same dir as the input
			// for later inspection or debugging
			try
			{
				// For "dir/1234_5678.xml" this writes "dir/1234_5678 (upload).xml", replacing any
				// earlier copy. It runs before validation, so the copy exists even when validation
				// throws.
				var uploadPath = Path.Combine(
						Path.GetDirectoryName(fileName),
						Path.GetFileNameWithoutExtension(fileName) + " (upload).xml");

				File.WriteAllText(uploadPath, xmlContent, Encoding.UTF8);
			}
			// This is completely optional so if we can't or don't want to write it, fail silently
			catch {}
			
			// Any schema error or warning throws FormatException here, so no bytes are returned
			// for an invalid document.
			XmlValidate(xmlContent);
			// GetBytes adds no byte-order mark, so the bytes start directly with the XML
			// declaration.
			return Encoding.UTF8.GetBytes(xmlContent);
		}

		/// <summary>
		/// Fix the <Country> tag of an invoice line
		/// </summary>
		private static string FixCountry(string text)
		{
			// Strip leading and ending tags
			var code = text.Substring(9, text.Length - 9 - 10);
			// The offsets 9 and 10 are the lengths of "<Country>" and "</Country>".
			// "<Country>Schweiz</Country>" gives "Schweiz", which lower-cases to "schweiz" and
			// returns "<Country>CH</Country>". Matching ignores case.
			switch (code.ToLowerInvariant())
			{
				// Switzerland tags
				case "suisse":
				case "schweiz":
				case "switzerland":
				case "svizzera":
				// An empty element, "<Country></Country>", is treated as Switzerland.
				case "":
					return "<Country>CH</Country>";

				// France tags
				case "france":
				case "frankreich":
					return "<Country>FR</Country>";

				// Germany tags
				case "allemagne":
				case "deutschland":
					return "<Country>DE</Country>";
		
				// Unlisted values are never translated. They pass through unchanged only when
				// shorter than three characters, so "ch" stays lower case.
				default:
					// One-or-two-character code are valid
					if (code.Length >= 3)
					{
						// Spaces inside the tags count toward the length, so " CH " (four
						// characters) is rejected.
						throw new FormatException("Invalid country specified in XML file : " + code);
					}
					return text;
			}
		}

		/// <summary>
		/// Reads the whole document once with schema validation, using the schema location hint in
		/// the document itself. Errors and warnings are collected rather than thrown at once, so
		/// one exception can list several problems. A document that is not well-formed makes Read
		/// throw XmlException instead.
		/// </summary>
		static private void XmlValidate(string xmlSource)
		{
		    var settings = new XmlReaderSettings();
            var bufferErrors = new StringBuilder();
            var bufferWarnings = new StringBuilder();

            settings.ValidationType = ValidationType.Schema;
            settings.ValidationFlags |= XmlSchemaValidationFlags.ProcessSchemaLocation;

		    // Warnings are reported only with this flag, so only runs where this check is true can
		    // fail on warnings.
		    if (Platform.IsRunningOnDotNet())
		    {
		        settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
		    }

            settings.ValidationEventHandler += ((sender, args) =>
		    {
		        switch (args.Severity)
		        {
                    case XmlSeverityType.Error:
                        // Newlines inside messages become CRLF, keeping each collected message on
                        // consistent lines.
                        bufferErrors.Append(args.Message.Replace("\n", "\r\n"));
                        bufferErrors.Append("\r\n");
		                break;

                    case XmlSeverityType.Warning:
                        bufferWarnings.Append(args.Message.Replace("\n", "\r\n"));
                        bufferWarnings.Append("\r\n");
                        break;
		        }
		    });
		
            var reader = XmlReader.Create(new StringReader(xmlSource), settings);

            // Validation events fire as Read advances, so reading to the end is what performs the
            // check.
            while (reader.Read())
            {
            }

            // Errors are reported ahead of warnings. When both exist, only the errors reach the
            // message.
            if (bufferErrors.Length > 0)
			{
				throw new FormatException("Invalid XML file, errors: " + bufferErrors.ToString());
			}

            if (bufferWarnings.Length > 0)
            {
                throw new FormatException("Invalid XML file, warnings: " + bufferWarnings.ToString());
            }
        }

		/// <summary>
		/// Fixed envelope opening with constant session, version and status values. It ends after
		/// the closing Header tag, so the input lines become the following children of Envelope.
		/// </summary>
		private static string[] GetYellowbillHeader()
		{
			string[] headerLines = {
					"<?xml version=\"1.0\" encoding=\"UTF-8\"?>",
					"<Envelope " +
					  "xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" " +
					  "xsi:noNamespaceSchemaLocation=\"https://ebill.postfinance.ch/Schema/ybInvoice_V2.0.xsd\" " +
					  "type=\"\">",
					"<Header>",
					"<From>GardemexYellow-11.0</From>",
					"<To>IPECeBILLServer</To>",
					"<UseCase>CreateybInvoice</UseCase>",
					"<SessionID>1</SessionID>",
					"<Version>2.0</Version>",
					"<Status>0</Status>",
					"</Header>"};
			return headerLines;
		}
		/// <summary>
		/// Closes the Envelope opened by the header, and must stay in step with it.
		/// </summary>
		private static string[] GetYellowbillTrailer()
		{
			string[] trailerLines = { "</Envelope>" };
			return trailerLines;
		}

		#endregion


		#region Portage polymorphic methods

		/// <summary>
		/// The short overloads send the stored username and password. This one also sends the
		/// stored biller ID.
		/// </summary>
		public string[] UploadInvoice(IList<InvoiceWrapper> invoices)
		{
			return this.UploadInvoice(this.username, this.password, this.billerId, invoices);
		}

		public ReportWrapper[] GetInvoiceListOfIds(string eBillAccountId, bool archiveData)
		{
			return this.GetInvoiceListOfIds(this.username, this.password, eBillAccountId, archiveData);
		}

		/// <summary>
		/// Public name and server command differ: this sends the "GetOpenList" command.
		/// </summary>
		public ReportWrapper[] GetPayerList(string eBillAccountId, bool archiveData)
		{
			return this.GetOpenList(this.username, this.password, eBillAccountId, archiveData);
		}

		/// <summary>
		/// Takes billerId as a parameter instead of the stored one, as do the other report and
		/// download calls below.
		/// </summary>
		public ReportWrapper[] GetInvoiceList(string billerId, bool archiveData)
		{
			return this.GetInvoiceList(this.username, this.password, billerId, archiveData);
		}

		public ProtocolReportWrapper[] GetProcessProtocolList(string billerId, bool archiveData)
		{
			return this.GetProcessProtocolList(this.username, this.password, billerId, archiveData);
		}

		public ProtocolReportWrapper[] GetRegistrationList(string billerId, bool archiveData)
		{
			return this.GetRegistrationList(this.username, this.password, billerId, archiveData);
		}

		/// <summary>
		/// Returns only the first downloaded file. An empty result array throws
		/// IndexOutOfRangeException.
		/// </summary>
		public DownloadFileWrapper GetPayerInvoiceById(string eBillAccountId, string billerId, string transactionId, string filetype)
		{
			return this.GetPayerInvoiceById(this.username, this.password, eBillAccountId, billerId, transactionId, filetype);
		}

		public DownloadFileWrapper[] GetPayerInvoices(string eBillAccountId, DateTime deliveryDate, bool archiveData)
		{
			return this.GetPayerInvoices(this.username, this.password, eBillAccountId, deliveryDate, archiveData);
		}

		public DownloadFileWrapper[] GetPayerPDFs(string eBillAccountId, DateTime deliveryDate, bool archiveData)
		{
			return this.GetPayerPDFs(this.username, this.password, eBillAccountId, deliveryDate, archiveData);
		}

		public DownloadFileWrapper[] GetInvoice(string billerId, DateTime deliveryDate, bool archiveData)
		{
			return this.GetInvoice(this.username, this.password, billerId, deliveryDate, archiveData);
		}

		public DownloadFileWrapper[] GetProcessProtocol(string billerId, DateTime creationDate, bool archiveData)
		{
			return this.GetProcessProtocol(this.username, this.password, billerId, creationDate, archiveData);
		}

		public DownloadFileWrapper[] GetRegistration(string billerId, DateTime creationDate, bool archiveData)
		{
			return this.GetRegistration(this.username, this.password, billerId, creationDate, archiveData);
		}

		#endregion


		#region Base methods

		/// <summary>
		/// Each full overload builds a fresh NetworkMsg whose Command string selects the server
		/// operation. Fields it does not set keep their defaults. A null invoiceList makes ToArray
		/// throw ArgumentNullException.
		/// </summary>
		public string[] UploadInvoice(
			string username, string password, string billerId, IList<InvoiceWrapper> invoiceList)
		{
			NetworkMsg msg = new NetworkMsg();
			msg.Command = "UploadInvoice";
			msg.Username = username;
			msg.Password = password;
			msg.BillerId = billerId;
			msg.Invoices = invoiceList.ToArray<InvoiceWrapper>();
			return this.DispatchMessage(msg).Results;
		}

		/// <summary>
		/// Payer-side commands send EBillAccountId, while biller-side commands send BillerId.
		/// </summary>
		public ReportWrapper[] GetInvoiceListOfIds(
			string username, string password, string eBillAccountId, bool archiveData)
		{
			NetworkMsg msg = new NetworkMsg();
			msg.Command = "GetInvoiceListOfIds";
			msg.Username = username;
			msg.Password = password;
			msg.EBillAccountId = eBillAccountId;
			msg.ArchiveData = archiveData;
			return this.DispatchMessage(msg).Reports;
		}

		public ReportWrapper[] GetOpenList(
			string username, string password, string eBillAccountId, bool archiveData)
		{
			NetworkMsg msg = new NetworkMsg();
			msg.Command = "GetOpenList";
			msg.Username = username;
			msg.Password = password;
			msg.EBillAccountId = eBillAccountId;
			msg.ArchiveData = archiveData;
			return this.DispatchMessage(msg).Reports;
		}

		public ReportWrapper[] GetInvoiceList(
			string username, string password, string billerId, bool archiveData)
		{
			NetworkMsg msg = new NetworkMsg();
			msg.Command = "GetInvoiceList";
			msg.Username = username;
			msg.Password = password;
			msg.BillerId = billerId;
			msg.ArchiveData = archiveData;
			return this.DispatchMessage(msg).Reports;
		}

		public ProtocolReportWrapper[] GetProcessProtocolList(
			string username, string password, string billerId, bool archiveData)
		{
			NetworkMsg msg = new NetworkMsg();
			msg.Command = "GetProcessProtocolList";
			msg.Username = username;
			msg.Password = password;
			msg.BillerId = billerId;
			msg.ArchiveData = archiveData;
			return this.DispatchMessage(msg).ProtocolReports;
		}

		public ProtocolReportWrapper[] GetRegistrationList(
			string username, string password, string billerId, bool archiveData)
		{
			NetworkMsg msg = new NetworkMsg();
			msg.Command = "GetRegistrationList";
			msg.Username = username;
			msg.Password = password;
			msg.BillerId = billerId;
			msg.ArchiveData = archiveData;
			return this.DispatchMessage(msg).ProtocolReports; 
		}

		/// <summary>
		/// ArchiveData is not set here, so the message carries its default.
		/// </summary>
		public DownloadFileWrapper GetPayerInvoiceById(
			string username, string password, string eBillAccountId, string billerId, string transactionId, string filetype)
		{
			NetworkMsg msg = new NetworkMsg();
			msg.Command = "GetPayerInvoiceById";
			msg.Username = username;
			msg.Password = password;
			msg.BillerId = billerId;
			msg.EBillAccountId = eBillAccountId;
			msg.TransactionId = transactionId;
			msg.FileType = filetype;
			return this.DispatchMessage(msg).DownloadFiles[0];
		}

		public DownloadFileWrapper[] GetPayerInvoices(
			string username, string password, string eBillAccountId, DateTime deliveryDate, bool archiveData)
		{
			NetworkMsg msg = new NetworkMsg();
			msg.Command = "GetPayerInvoices";
			msg.Username = username;
			msg.Password = password;
			msg.EBillAccountId = eBillAccountId;
			msg.DeliveryDate = deliveryDate;
			msg.ArchiveData = archiveData;
			return this.DispatchMessage(msg).DownloadFiles;
		}

		public DownloadFileWrapper[] GetPayerPDFs(
			string username, string password, string eBillAccountId, DateTime deliveryDate, bool archiveData)
		{
			NetworkMsg msg = new NetworkMsg();
			msg.Command = "GetPayerPDFs";
			msg.Username = username;
			msg.Password = password;
			msg.EBillAccountId = eBillAccountId;
			msg.DeliveryDate = deliveryDate;
			msg.ArchiveData = archiveData;
			return this.DispatchMessage(msg).DownloadFiles;
		}

		public DownloadFileWrapper[] GetInvoice(
			string username, string password, string billerId, DateTime deliveryDate, bool archiveData)
		{
			NetworkMsg msg = new NetworkMsg();
			msg.Command = "GetInvoice";
			msg.Username = username;
			msg.Password = password;
			msg.BillerId = billerId;
			msg.DeliveryDate = deliveryDate;
			msg.ArchiveData = archiveData;
			return this.DispatchMessage(msg).DownloadFiles;
		}

		public DownloadFileWrapper[] GetProcessProtocol(
			string username, string password, string billerId, DateTime creationDate, bool archiveData)
		{
			NetworkMsg msg = new NetworkMsg();
			msg.Command = "GetProcessProtocol";
			msg.Username = username;
			msg.Password = password;
			msg.BillerId = billerId;
			msg.CreationDate = creationDate;
			msg.ArchiveData = archiveData;
			return this.DispatchMessage(msg).DownloadFiles;
		}

		public DownloadFileWrapper[] GetRegistration(
			string username, string password, string billerId, DateTime creationDate, bool archiveData)
		{
			// Same message shape as the other builders, written as an object initializer.
			NetworkMsg msg = new NetworkMsg()
				{
					Command = "GetRegistration",
					Username = username,
					Password = password,
					BillerId = billerId,
					CreationDate = creationDate,
					ArchiveData = archiveData
				};
			return this.DispatchMessage(msg).DownloadFiles;
		}

		#endregion Base methods


		#region Dispatch methods

		/// <summary>
		/// Every command goes through YellowbillServerMono, so a "NotOk" status reaches callers as
		/// NetworkException.
		/// </summary>
		NetworkMsg DispatchMessage(NetworkMsg msg)
		{
			return YellowbillServerMono.DispatchMessage(msg);
		}

		#endregion
	}

	/// <summary>
	/// Handles a message in process. It loads the server executable from the running program's
	/// directory, creates its dispatcher by reflection and calls Dispatch. The assembly load and
	/// instance creation happen on every call. Exceptions thrown inside Dispatch arrive wrapped in
	/// TargetInvocationException.
	/// </summary>
	public static class YellowbillServerDotNet
	{
		public static NetworkMsg DispatchMessage(NetworkMsg msg)
		{
			NetworkMsg ret;

			var path = Platform.GetAbsoluteExecutablePath();
			var assembly = Assembly.LoadFile(Path.Combine(Path.GetDirectoryName(path), "Gardemex.Tools.Billing.Yellowbill.Server.exe"));

			Type type = assembly.GetType("Gardemex.Tools.Billing.Yellowbill.Server.CmdDispatcher");
			object instance = Activator.CreateInstance(type);
			ret = (NetworkMsg)type.GetMethod("Dispatch").Invoke(instance, new object[] { msg });
			
			// Only the exact status "NotOk" counts as failure; any other status is returned as
			// success. The raw error text is kept, along with a user-facing message derived from
			// it.
			if (ret.Status == "NotOk")
			{
				throw new NetworkException(ret.ErrorMsg,
				                           YellowbillErrorsHandler.GetUserErrorMsgOnServerResponse(ret.ErrorMsg));
			}

			return ret;
		}
	}

	/// <summary>
	/// Sends the message through a new YellowbillClient on each call and applies the same "NotOk"
	/// check as the in-process dispatcher.
	/// </summary>
	public static class YellowbillServerMono
	{
		public static NetworkMsg DispatchMessage(NetworkMsg msg)
		{
			var client = new YellowbillClient();
			NetworkMsg ret = client.Upload(msg);
			if (ret.Status == "NotOk")
			{
				throw new NetworkException(ret.ErrorMsg,
				                           YellowbillErrorsHandler.GetUserErrorMsgOnServerResponse(ret.ErrorMsg));
			}

			return ret;
		}
	}
}

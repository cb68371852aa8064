using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Gardemex.Tools.Billing.Paynet.Engine;
using Xunit;

namespace Gardemex.Tools.Billing.FisPaynet.Tests
{
	/// <summary>
	/// Starts the FIS and Paynet stand-ins, points the start's settings at them and a PKCS#12
	/// certificate made by openssl; the tests run the fis and paynet jobs through the start
	/// (Gardemex.Tools.Billing.Host.exe).
	/// </summary>
	public sealed class StandIns : IDisposable
	{
		public const string User = "biller";
		public const string Password = "secret";

		/// <summary>
		/// Each fixture gets its own folder. It is the working directory and TMP of every process
		/// Execute starts, and Dispose deletes it with everything in it.
		/// </summary>
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "fispaynet-" + Guid.NewGuid().ToString("N"));
		public readonly string Exe = new Uri(typeof(Host.Program).Assembly.CodeBase).LocalPath;
		private readonly HttpListener fis;
		private readonly HttpListener paynet;

		public StandIns()
		{
			Directory.CreateDirectory(Folder);
			int fisPort = FreePort(), paynetPort = FreePort();
			fis = FisStub.Program.Start(fisPort, Path.Combine(Folder, "fis"));
			paynet = PaynetStub.Program.Start(paynetPort, Path.Combine(Folder, "paynet"), User, Password);
			// Overwrites the .config beside the host executable with {0} as the FIS port and {1}
			// as the Paynet port. ReadShipment's AppDomain loads this file too.
			File.WriteAllText(Exe + ".config", string.Format(@"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration><appSettings>
<add key=""FisTestUrl"" value=""http://127.0.0.1:{0}/FisInterfaceSvc/DebtClaimDeliveryRequest.aspx"" />
<add key=""PaynetTestUrl"" value=""http://127.0.0.1:{1}/DWS/DWS"" />
</appSettings></configuration>", fisPort, paynetPort));
			// Both commands run in Folder, so key.pem, cert.pem and cert.p12 are written there.
			// The PKCS#12 export is protected with Password, which the FIS test passes along with
			// cert.p12.
			Execute("openssl", "req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -days 2 -subj /CN=Test");
			Execute("openssl", "pkcs12 -export -in cert.pem -inkey key.pem -out cert.p12 -passout pass:" + Password);
		}

		public void Dispose()
		{
			fis.Close();
			paynet.Close();
			Directory.Delete(Folder, true);
		}

		/// <summary>
		/// Runs the start with TMP set, inside xvfb-run when no display is given; returns its output.
		/// </summary>
		public string Run(params string[] args)
		{
			// Every argument is wrapped in double quotes so that paths with spaces stay one
			// argument, e.g. "…/Host.exe" "fis" "…/cert.p12".
			var arguments = string.Join(" ", new[] { Exe }.Concat(args).Select(a => "\"" + a + "\""));
			// Without DISPLAY the host runs under xvfb-run -a, which picks a free display number
			// itself.
			var display = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY"));
			return Execute(display ? "mono" : "xvfb-run", display ? arguments : "-a mono " + arguments);
		}

		private string Execute(string fileName, string arguments)
		{
			var start = new ProcessStartInfo(fileName, arguments)
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				WorkingDirectory = Folder,
			};
			start.EnvironmentVariables["TMP"] = Folder;
			using (var process = Process.Start(start))
			{
				// Stdout is read asynchronously while stderr is read to its end, so neither pipe
				// can fill and block the child before WaitForExit.
				var output = process.StandardOutput.ReadToEndAsync();
				var error = process.StandardError.ReadToEnd();
				process.WaitForExit();
				// A non-zero exit fails the test with both outputs as its message, so Run only
				// returns output from runs that exited with 0. Refusals therefore appear only in
				// the .log file.
				Assert.True(process.ExitCode == 0, output.Result + error);
				return output.Result;
			}
		}

		private static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}

	/// <summary>
	/// The StandIns instance is injected into every test of this class.
	/// </summary>
	public sealed class FisPaynetTests : IClassFixture<StandIns>
	{
		/// <summary>
		/// Logs are read in the same ISO-8859-1 that WriteInvoice writes the invoice in.
		/// </summary>
		private static readonly Encoding Iso = Encoding.GetEncoding("iso-8859-1");
		private readonly StandIns standIns;

		public FisPaynetTests(StandIns standIns)
		{
			this.standIns = standIns;
		}

		[Fact]
		public void FisClaimAcceptedThenSameClaimRefused()
		{
			var invoice = WriteInvoice("fis", "4100");
			var cert = Path.Combine(standIns.Folder, "cert.p12");

			standIns.Run("fis", cert, StandIns.Password, invoice);

			Assert.Equal("4100;1;0", File.ReadLines(invoice + ".log", Iso).First());
			var claim = XDocument.Load(Path.Combine(standIns.Folder, "fis", "T4100.xml"));
			Assert.Equal("Muster & Co", claim.Descendants("SenderParty").Elements("CompanyName").Single().Value);
			// 107.70 is the invoice's amount: 100.00 plus 7.7% tax of 7.70.
			Assert.Equal("107.70", claim.Descendants("LineItems").Elements("LineItem").Elements("AmountInclusiveTax").Single().Value);
			Assert.NotEmpty(claim.Descendants(XName.Get("SignatureValue", "http://www.w3.org/2000/09/xmldsig#")).Single().Value);
			// The name is built from today's date, the Factoring SenderID S1 and the document id
			// 4100, in Factoring+ under the invoice's fis-inv folder.
			Assert.True(File.Exists(Path.Combine(standIns.Folder, "fis-inv", "Factoring+", DateTime.Now.ToString("yyyy-MM-dd") + " FIS S1 4100 (upload).xml")));

			standIns.Run("fis", cert, StandIns.Password, invoice);

			var log = File.ReadAllText(invoice + ".log", Iso);
			// The same claim sent a second time must be logged as "4100;0;" with code -3.
			Assert.StartsWith("4100;0;", log);
			Assert.Contains("code : -3", log);
		}

		[Fact]
		public void PaynetUploadThenShipmentListedDownloadedAndRead()
		{
			var invoice = WriteInvoice("paynet", "4200");

			var output = standIns.Run("paynet", "TEST:" + StandIns.User, StandIns.Password, invoice);

			Assert.Equal("4200;1;0", File.ReadLines(invoice + ".log", Iso).First());
			// The shipment id is taken from the host's stdout. If the pattern is missing it is
			// empty, and ReadShipment then reports False for "listed".
			var shipmentId = Regex.Match(output, "Shipment ID = (\\w+)").Groups[1].Value;
			// The domain's ApplicationBase and ConfigurationFile are the host's, so PaynetClient
			// in ReadShipment sees the same settings as the host. DoCallBack takes a static method
			// with no arguments, so the id and result pass through SetData and GetData.
			var domain = AppDomain.CreateDomain("paynet", null, new AppDomainSetup
			{
				ApplicationBase = Path.GetDirectoryName(standIns.Exe),
				ConfigurationFile = standIns.Exe + ".config",
			});
			try
			{
				domain.SetData("id", shipmentId);
				domain.DoCallBack(ReadShipment);
				// Expected: the shipment was listed before download, its status is Ok, its
				// document id is 4200, and no shipment is ready after ConfirmDownload.
				Assert.Equal("True;Ok;4200;0", domain.GetData("result"));
			}
			finally
			{
				AppDomain.Unload(domain);
			}
		}

		[Fact]
		public void PaynetBadLoginRefused()
		{
			var invoice = WriteInvoice("paynet-bad", "4300");

			// A wrong password still lets the host exit 0, but the log line must start with
			// "4300;0;" and contain 2150ur.
			standIns.Run("paynet", "TEST:" + StandIns.User, "wrong", invoice);

			var log = File.ReadAllText(invoice + ".log", Iso);
			Assert.StartsWith("4300;0;", log);
			Assert.Contains("2150ur", log);
		}

		/// <summary>
		/// Lists, downloads and confirms the shipment with PaynetClient in a domain that reads the
		/// start's settings, reads the download with PaynetManager, then lists again.
		/// </summary>
		private static void ReadShipment()
		{
			var domain = AppDomain.CurrentDomain;
			var id = (string)domain.GetData("id");
			// The user name carries the same "TEST:" prefix that the host is given.
			var client = new PaynetClient(null) { UserName = "TEST:" + StandIns.User, Password = StandIns.Password };
			var listed = client.GetReadyList().Contains(id);
			// The download is read for its status before ConfirmDownload, and the ready list is
			// fetched again afterwards to count what is left.
			var status = PaynetManager.GetShipmentStatus(id, XDocument.Load(new MemoryStream(client.Download(id))));
			client.ConfirmDownload(id);
			domain.SetData("result", string.Join(";", listed, status.StatusCode, status.DocumentID, client.GetReadyList().Count()));
		}

		/// <summary>
		/// Writes inv_&lt;id&gt;.xml (the invoice body, ISO-8859-1) and its PDF into a new folder and
		/// returns the path without extension.
		/// </summary>
		private string WriteInvoice(string name, string id)
		{
			// Each test writes into its own "<name>-inv" folder, so their logs and files never
			// mix.
			var folder = Path.Combine(standIns.Folder, name + "-inv");
			Directory.CreateDirectory(folder);
			var path = Path.Combine(folder, "inv_" + id);
			// Used twice, in the line item and in the summary: 7.7% of 100.00 is 7.70, giving
			// 107.70 inclusive of tax.
			var tax = "<Rate>7.7</Rate><Amount>7.70</Amount><BaseAmountExclusiveTax>100.00</BaseAmountExclusiveTax><BaseAmountInclusiveTax>107.70</BaseAmountInclusiveTax>";
			// Format arguments: {0} is the id (DocumentID, T-prefixed TransactionID, D-prefixed
			// DeliveryID and the middle of the ESR reference), {1} is today, {2} is the due date
			// 30 days later and {3} is the tax detail. ISO-8859-1 writes the ü in Zürich as one
			// byte.
			File.WriteAllText(path + ".xml", string.Format(@"<Body><DeliveryInfo><BillerID>41100000000000001</BillerID><eBillAccountID>41100000000000002</eBillAccountID><DeliveryID>D{0}</DeliveryID><TransactionID>T{0}</TransactionID></DeliveryInfo>
<Bill><Header><DocumentType>BILL</DocumentType><DocumentID>{0}</DocumentID><DocumentDate>{1:yyyy-MM-dd}</DocumentDate><Currency>CHF</Currency>
<SenderParty><PartyType><Address><CompanyName>Muster &amp; Co</CompanyName><Address1>Weg 1</Address1><ZIP>8000</ZIP><City>Zürich</City><Country>Schweiz</Country></Address></PartyType></SenderParty>
<ReceiverParty><PartyType><CustomerID>77</CustomerID><Address><FamilyName>Meier</FamilyName><GivenName>Anna</GivenName><Address1>Gasse 2</Address1><ZIP>3000</ZIP><City>Bern</City><Country>CH</Country></Address></PartyType></ReceiverParty>
<PaymentInformation><PaymentDueDate>{2:yyyy-MM-dd}</PaymentDueDate><ESR><ESRCustomerNumber>01-12345-5</ESRCustomerNumber><ESRReferenceNumber>0000000000000000000000{0}5</ESRReferenceNumber></ESR></PaymentInformation></Header>
<LineItems><LineItem><AmountInclusiveTax>107.70</AmountInclusiveTax><AmountExclusiveTax>100.00</AmountExclusiveTax><Tax><TotalTax>7.70</TotalTax><TaxDetail>{3}</TaxDetail></Tax></LineItem></LineItems>
<Summary><Tax><TaxDetail>{3}</TaxDetail><TotalTax>7.70</TotalTax></Tax><TotalAmountExclusiveTax>100.00</TotalAmountExclusiveTax><TotalAmountInclusiveTax>107.70</TotalAmountInclusiveTax><Rounding>0.00</Rounding><TotalAmountDue>107.70</TotalAmountDue></Summary></Bill>
<Factoring><SenderID>S1</SenderID><RecipientID>R1</RecipientID><Mode>test</Mode><ContractID>C1</ContractID><CreditorID>K1</CreditorID><BillTypeID>1</BillTypeID><CustomerType>1</CustomerType></Factoring></Body>",
				id, DateTime.Today, DateTime.Today.AddDays(30), tax), Iso);
			// The PDF only needs to begin with %PDF.
			File.WriteAllText(path + ".pdf", "%PDF-1.4 test");
			return path;
		}
	}
}

/*
 * Tests the billing tool's upload and download verbs end to end against two local servers, the B2B
 * server and the relay, which the YellowbillServers fixture starts once for each test class. The
 * fixture picks free ports and rewrites the relay's and the host's .config files in the output
 * folder, so the relay points at the B2B server and the host at the relay. It then starts both
 * servers, waits until each reports that it is listening, and kills them in Dispose. Each test
 * writes XML and PDF invoice pairs under its own biller folder, runs verbs through Run from a
 * chosen working directory, and checks the logs and the files downloaded there.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xunit;

namespace Gardemex.Tools.Billing.Yellowbill.Tests
{
	/// <summary>
	/// Starts the B2B stand-in and the relay (Gardemex.Tools.Billing.Yellowbill.Server.exe) on free
	/// ports, their .config files pointed at each other, and the billing tool's .config at the relay.
	/// </summary>
	public sealed class YellowbillServers : IDisposable
	{
		/// <summary>
		/// These are passed to the B2B server at start and used by every test;
		/// BadPasswordFailsTheUpload sends another password on purpose.
		/// </summary>
		public const string User = "ybuser";
		public const string Password = "ybpass";

		/// <summary>
		/// The test assembly's folder; the server, the B2B executable, the host and their .config
		/// files are looked up beside it.
		/// </summary>
		public readonly string Bin = Path.GetDirectoryName(new Uri(typeof(YellowbillServers).Assembly.CodeBase).LocalPath);
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "yellowbill-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Every started server is kept so that Dispose can stop it.
		/// </summary>
		private readonly List<Process> processes = new List<Process>();

		public YellowbillServers()
		{
			Directory.CreateDirectory(Folder);
			// Both ports are chosen before any config is written, because each config needs the
			// other address.
			var b2b = string.Format("http://127.0.0.1:{0}/", FreePort());
			var relay = string.Format("http://127.0.0.1:{0}/yellowbillserver/", FreePort());

			var server = Path.Combine(Bin, "Gardemex.Tools.Billing.Yellowbill.Server.exe");
			var config = XDocument.Load(server + ".config");
			SetAppSetting(config, "ListenPrefix", relay);
			// Every setting value that starts with a scheme and host gets that prefix replaced by
			// the B2B base address, keeping the path after it; values without such a prefix are
			// left unchanged.
			foreach (var value in config.Descendants("setting").Elements("value"))
			{
				value.Value = Regex.Replace(value.Value, "^https?://[^/]+/", b2b);
			}
			// Saved before Start, so the relay reads the new addresses when it launches.
			config.Save(server + ".config");
			var host = XDocument.Load(Path.Combine(Bin, "Gardemex.Tools.Billing.Host.exe.config"));
			SetAppSetting(host, "YellowbillRelayUrl", relay);
			host.Save(Path.Combine(Bin, "Gardemex.Tools.Billing.Host.exe.config"));

			// The B2B server takes its address and the user and password it accepts as arguments.
			Start(Path.Combine(Bin, "YellowbillB2BStub.exe"), b2b + " " + User + " " + Password);
			Start(server, "");
		}

		public void Dispose()
		{
			foreach (var process in processes)
			{
				// The process is killed and waited for before its working folder is deleted.
				process.Kill();
				process.WaitForExit();
			}
			Directory.Delete(Folder, true);
		}

		/// <summary>
		/// Runs the billing tool under Mono with TMP set, inside xvfb-run when no display is given.
		/// </summary>
		public void Run(string workDir, params string[] args)
		{
			// Every argument, the exe path included, is wrapped in quotes so that paths with
			// spaces stay a single argument.
			var arguments = string.Join(" ", new[] { Path.Combine(Bin, "Gardemex.Tools.Billing.Host.exe") }.Concat(args).Select(a => "\"" + a + "\""));
			var display = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY"));
			var start = new ProcessStartInfo(display ? "mono" : "xvfb-run", display ? arguments : "-a mono " + arguments)
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				WorkingDirectory = workDir,
			};
			start.EnvironmentVariables["TMP"] = Folder;

			using (var process = Process.Start(start))
			{
				var output = process.StandardOutput.ReadToEndAsync();
				var error = process.StandardError.ReadToEnd();
				process.WaitForExit();
				Assert.True(process.ExitCode == 0, output.Result + error);
			}
		}

		/// <summary>Starts a server and waits for its "Listening on" line.</summary>
		private void Start(string exe, string arguments)
		{
			// Only stdout is redirected; the server's stderr goes to the runner's own console.
			var process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments)
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
				WorkingDirectory = Folder,
			});
			processes.Add(process);
			var listening = Task.Run(() =>
			{
				string line;
				// Reads lines until one contains "Listening on", or until the stream ends because
				// the process exited.
				while ((line = process.StandardOutput.ReadLine()) != null && !line.Contains("Listening on"))
				{
				}
				// Stdout keeps being drained in the background, so a server that keeps logging
				// never blocks on a full pipe.
				Task.Run(() => process.StandardOutput.ReadToEnd());
				// Null means the output ended before the marker appeared.
				return line != null;
			});
			// Waits up to 30 seconds; a timeout or an early end fails the fixture with the exe
			// name.
			Assert.True(listening.Wait(30000) && listening.Result, exe + " did not start");
		}

		private static void SetAppSetting(XDocument config, string key, string value)
		{
			// Single throws unless exactly one add element has this key.
			config.Root.Element("appSettings").Elements("add").Single(e => (string) e.Attribute("key") == key).SetAttributeValue("value", value);
		}

		private static int FreePort()
		{
			// Port 0 lets the OS choose a free loopback port, which is read back and then released
			// for the server to bind.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint) listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}

	/// <summary>
	/// The Yellowbill jobs through the billing tool's start, the relay and the B2B stand-in. Each
	/// test works under its own biller ID (and e-bill account), so the shared stand-in keeps them
	/// apart.
	/// </summary>
	public sealed class YellowbillTests : IClassFixture<YellowbillServers>
	{
		private static readonly Encoding Iso = Encoding.GetEncoding("iso-8859-1");
		private readonly YellowbillServers servers;

		public YellowbillTests(YellowbillServers servers)
		{
			// The shared fixture; xUnit creates it once for all tests of this class.
			this.servers = servers;
		}

		[Fact]
		public void UploadedInvoiceIsListedAndDownloaded()
		{
			const string biller = "41100000000000001";
			var invoice = WriteInvoice(biller, "0000000001");
			var download = Folder(biller, "download");

			servers.Run(download, "yb-upload", YellowbillServers.User, YellowbillServers.Password, invoice);
			servers.Run(download, "getinvoicelist", YellowbillServers.User, YellowbillServers.Password, biller);
			servers.Run(download, "getpayerlist", YellowbillServers.User, YellowbillServers.Password, Account(biller), Path.Combine(download, "payers.txt"));
			servers.Run(download, "getallpayerinvoices", YellowbillServers.User, YellowbillServers.Password, Account(biller), Path.Combine(download, "invoices.txt"), Folder(biller, "payer"));
			// The archive listing runs in its own folder so that its file names can be compared
			// with those of the normal listing.
			servers.Run(Folder(biller, "archive"), "getinvoicelist-archive", YellowbillServers.User, YellowbillServers.Password, biller);

			Assert.Equal("0000000001;1;0", FirstLogLine(invoice));
			// The tool keeps the envelope it sent as "<invoice> (upload).xml" beside the invoice.
			var text = File.ReadAllText(invoice + " (upload).xml", Encoding.UTF8);
			var uploaded = Encoding.UTF8.GetBytes(text);
			// The sent envelope is UTF-8 with LF line ends, Schweiz becomes CH, and the input's
			// bare ampersand comes out escaped.
			Assert.StartsWith("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<Envelope ", text);
			Assert.Contains("<Country>CH</Country>\n", text);
			Assert.Contains("Gärtnerei Muster &amp; Co", text);
			// Byte equality: the downloaded XML is exactly what was uploaded.
			Assert.Equal(uploaded, File.ReadAllBytes(Path.Combine(download, biller + "_0000000001.xml")));
			Assert.Equal(File.ReadAllBytes(invoice + ".pdf"), File.ReadAllBytes(Path.Combine(download, biller + "_0000000001.pdf")));
			// The normal and archive listings must download the same set of file names.
			Assert.Equal(Directory.GetFiles(download, biller + "*").Select(Path.GetFileName).OrderBy(n => n),
				Directory.GetFiles(Folder(biller, "archive")).Select(Path.GetFileName).OrderBy(n => n));

			// Each line is compared from its eleventh character on.
			Assert.Equal(new[] { ";0000000001;RGXMLSIG", ";0000000001;PDF" }, File.ReadAllLines(Path.Combine(download, "payers.txt")).Select(l => l.Substring(10)));
			var payer = Folder(biller, "payer");
			// invoices.txt lists every download with its full path inside the payer folder given
			// as the last argument.
			Assert.Equal(new[] { ";RGXMLbad;" + Path.Combine(payer, biller + "_0000000001.xml"), ";PDF;" + Path.Combine(payer, biller + "_0000000001.pdf") },
				File.ReadAllLines(Path.Combine(download, "invoices.txt")).Select(l => l.Substring(10)));
			Assert.Equal(uploaded, File.ReadAllBytes(Path.Combine(payer, biller + "_0000000001.xml")));
		}

		[Fact]
		public void ProtocolAndRegistrationLists()
		{
			const string biller = "41100000000000002";
			var invoice = WriteInvoice(biller, "0000000002");
			var protocols = Folder(biller, "protocols");
			var registrations = Folder(biller, "registrations");

			servers.Run(protocols, "yb-upload", YellowbillServers.User, YellowbillServers.Password, invoice);
			servers.Run(protocols, "getprocessprotocollist", YellowbillServers.User, YellowbillServers.Password, biller, protocols);
			servers.Run(registrations, "getregistrationlist", YellowbillServers.User, YellowbillServers.Password, biller, registrations);

			// The protocol file is the only file in the folder whose name contains "protocol".
			var protocol = XDocument.Load(Directory.GetFiles(protocols, "*protocol*").Single());
			// Filtering on this transaction and an OK status limits the check to this test's
			// invoice, even if the list holds others.
			Assert.Equal(new[] { "XML", "PDF" }, protocol.Root.Elements("Invoice").Where(e => (string) e.Attribute("TransactionID") == "0000000002" && (string) e.Attribute("Status") == "OK").Select(e => (string) e.Attribute("FileType")));
			var registration = XDocument.Load(Directory.GetFiles(registrations).Single());
			Assert.Equal(Account(biller), (string) registration.Root.Element("eBillAccountID"));
		}

		/// <summary>
		/// The service refuses the second invoice (its XML names another transaction, so its PDF has no
		/// invoice either); only that one fails in its .log.
		/// </summary>
		[Fact]
		public void InvoiceRefusedByTheServiceFails()
		{
			const string biller = "41100000000000003";
			var accepted = WriteInvoice(biller, "0000000003");
			// The file is named 0000000004, but its XML names transaction 0000000005.
			var refused = WriteInvoice(biller, "0000000004", "0000000005");

			// Both invoices go in one call; the accepted one still succeeds on its own.
			servers.Run(servers.Folder, "yb-upload", YellowbillServers.User, YellowbillServers.Password, accepted, refused);

			Assert.Equal("0000000003;1;0", FirstLogLine(accepted));
			Assert.Equal("0000000004;0;10", FirstLogLine(refused));
			Assert.Contains("The yellowbill transaction failed", File.ReadAllText(refused + ".log", Iso));
		}

		/// <summary>
		/// One badly named invoice stops the whole batch: the good one is not sent either.
		/// </summary>
		[Fact]
		public void BatchWithABadlyNamedInvoiceUploadsNothing()
		{
			const string biller = "41100000000000005";
			var good = WriteInvoice(biller, "0000000007");
			// Eleven digits, where the other transaction ids have ten.
			var badlyNamed = WriteInvoice(biller, "00000000008");
			var download = Folder(biller, "download");

			servers.Run(servers.Folder, "yb-upload", YellowbillServers.User, YellowbillServers.Password, good, badlyNamed);
			servers.Run(download, "getinvoicelist", YellowbillServers.User, YellowbillServers.Password, biller);

			// The good invoice's log also reports a failure, code 9, because the batch stops
			// before anything is sent.
			Assert.Equal("0000000007;0;9", FirstLogLine(good));
			Assert.Equal("00000000008;0;20", FirstLogLine(badlyNamed));
			// An empty download folder shows that nothing reached the server.
			Assert.Empty(Directory.GetFiles(download));
		}

		[Fact]
		public void BadPasswordFailsTheUpload()
		{
			const string biller = "41100000000000004";
			var invoice = WriteInvoice(biller, "0000000006");

			servers.Run(servers.Folder, "yb-upload", YellowbillServers.User, "wrong", invoice);

			Assert.Equal("0000000006;0;10", FirstLogLine(invoice));
			Assert.Contains("The security token could not be authenticated or authorized", File.ReadAllText(invoice + ".log", Iso));
		}

		private static string FirstLogLine(string invoice)
		{
			return File.ReadLines(invoice + ".log", Iso).First();
		}

		private static string Account(string biller)
		{
			// Replaces the first digit with 9: 41100000000000001 gives 91100000000000001.
			return "9" + biller.Substring(1);
		}

		private string Folder(string biller, string name)
		{
			// CreateDirectory returns an existing folder as it is, so repeated calls with the same
			// name give the same path.
			return Directory.CreateDirectory(Path.Combine(servers.Folder, biller, name)).FullName;
		}

		/// <summary>
		/// Writes "&lt;biller&gt;_&lt;transaction&gt;" .xml (the Body part of a ybInvoice, ISO-8859-1) and
		/// .pdf; returns the path without extension.
		/// </summary>
		private string WriteInvoice(string biller, string transaction, string deliveredTransaction = null)
		{
			// The files sit under <biller>/invoices, so tests with different billers never share a
			// folder.
			var path = Path.Combine(Folder(biller, "invoices"), biller + "_" + transaction);
			// The company name keeps a bare ampersand and an ä, written as ISO-8859-1.
			File.WriteAllText(path + ".xml", string.Format(@"<Body>
	<DeliveryInfo>
		<BillerID>{0}</BillerID>
		<eBillAccountID>{1}</eBillAccountID>
		<TransactionID>{2}</TransactionID>
	</DeliveryInfo>
	<Bill><Header><SenderParty><PartyType><Address>
		<CompanyName>Gärtnerei Muster & Co</CompanyName>
		<Country>Schweiz</Country>
	</Address></PartyType></SenderParty></Header></Bill>
</Body>
", biller, Account(biller), deliveredTransaction ?? transaction), Iso);
			// A minimal PDF whose body is the transaction id, so the bytes differ from invoice to
			// invoice.
			File.WriteAllText(path + ".pdf", "%PDF-1.4\n" + transaction + "\n%%EOF\n", Iso);
			return path;
		}
	}
}

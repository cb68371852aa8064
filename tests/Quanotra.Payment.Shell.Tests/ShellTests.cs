/*
 * Runs the shell end to end: each test sends JSON commands over HTTP to the server started by
 * ServerFixture and inspects the list of replies. Every command names an issuer, and each test
 * uses its own issuer, so tests do not see each other's payments, orders or files. Replies carry a
 * Type of Event, Warning, Error, Completed or Flux; Events unwraps events of one kind, and
 * Completed checks that the last reply marks success. The helpers at the end build payment JSON,
 * base64 file payloads and bank messages: pain.002, camt.054, camt.053, DTA and V11 records.
 * Several of these messages are derived from the pain.001 that the server generated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Quanotra.Payment.Shell.Tests
{
	/// <summary>
	/// Each job sent to the started server over HTTP; each test uses its own issuer (store).
	/// </summary>
	public sealed class ShellTests : IClassFixture<ServerFixture>
	{
		/// <summary>
		/// Debtor IBAN for every payment, order, account and bank message built here, so they all
		/// match.
		/// </summary>
		private const string DebtorIban = "CH9300762011623852957";
		/// <summary>
		/// Namespace of the pain.001 that the server generates; queries on that document must
		/// qualify element names with it.
		/// </summary>
		private static readonly XNamespace Pain001 = "http://www.six-interbank-clearing.com/de/pain.001.001.03.ch.02.xsd";
		/// <summary>
		/// Shared across all tests of the class by IClassFixture, so the server is started once.
		/// </summary>
		private readonly ServerFixture Server;

		public ShellTests(ServerFixture server)
		{
			this.Server = server;
		}

		[Fact]
		public void PaymentsAreValidatedStoredListedAndDeleted()
		{
			// P2's zero amount makes it fail validation, while P1 passes.
			var replies = this.Server.Run("CreatePayments", "payments", new { Payments = new[] { Payment("P1", 10.25m), Payment("P2", 0m) } });

			// One validation report per payment, in the order the payments were sent.
			Assert.Equal(new[] { "P1", "P2" }, Events(replies, "ValidationReport").Select(e => (string)e["ValidationReport"]["PaymentIdentification"]));
			Assert.Empty(Events(replies, "ValidationReport").First()["ValidationReport"]["Errors"]);
			Assert.NotEmpty(Events(replies, "ValidationReport").Last()["ValidationReport"]["Errors"]);
			// Only valid payments are listed as valid elements, and only those are stored.
			Assert.Equal(new[] { "P1" }, Events(replies, "OperationValidElements").Single()["Elements"].Values<string>());
			Assert.Equal(new[] { "P1" }, PendingPayments("payments"));

			// Deleting P1 empties this issuer's pending list.
			Completed(this.Server.Run("DeletePayments", "payments", new { PaymentsIdentifications = new[] { "P1" } }));
			Assert.Empty(PendingPayments("payments"));
		}

		[Fact]
		public void OrdersTakePaymentsAndAreCommitted()
		{
			var orderId = Guid.NewGuid();
			// P1 must exist as a pending payment before the order can take it.
			Completed(this.Server.Run("CreatePayments", "orders", new { Payments = new[] { Payment("P1", 10.25m) } }));

			var created = this.Server.Run("CreateOrder", "orders", new { OrderId = orderId, DebtorIban, Title = "Rent", Text = "March", IsSalary = false });
			// The order is still created, but with a warning, because this issuer has no account
			// registered for the debtor IBAN.
			Assert.Equal("UnsetAccount", (string)created.Single(r => (string)r["Type"] == "Warning")["Code"]);
			Assert.Equal(new[] { "P1" }, Events(this.Server.Run("AddPayments", "orders", new { OrderId = orderId, PaymentsIdentifications = new[] { "P1" } }), "OperationValidElements").Single()["Elements"].Values<string>());
			// Changes the title and other order settings before the commit; the list below shows
			// the new title.
			Completed(this.Server.Run("ModifyOrderInfo", "orders", new { OrderId = orderId, Title = "Rent 2026", Text = "March", IsSalary = false, BatchBooking = true, AdviceMode = "NoAdvice" }));
			Completed(this.Server.Run("CommitOrder", "orders", new { OrderId = orderId }));

			var order = Events(this.Server.Run("GetOrders", "orders"), "OrdersInfo").Single()["Orders"].Single();
			Assert.Equal("Rent 2026", (string)order["Title"]);
			// P1 now belongs to the order, so the pending list is empty.
			Assert.Empty(PendingPayments("orders"));
			var payments = Events(this.Server.Run("GetOrderPayments", "orders", new { OrderId = orderId }), "PaymentsContent").Single();
			// Committed orders release their payments.
			Assert.Equal("Released", (string)payments["Status"]);
			Assert.Equal("P1", (string)payments["Payments"].Single()["Identification"]);

			// Committing an unknown order fails with an error reply.
			Assert.Equal("Error", (string)this.Server.Run("CommitOrder", "orders", new { OrderId = Guid.NewGuid() }).Last()["Type"]);
		}

		[Fact]
		public void GenerateOrderWritesThePain001OfTheOrdersPaymentsIntoTheTff()
		{
			var orderId = Guid.NewGuid();
			// The two amounts add up to the control sum checked below: 10.25 + 4.75 = 15.00.
			var pain = this.GenerateOrder("orderfile", orderId, Payment("P1", 10.25m), Payment("P2", 4.75m));

			// The message id is "MSG" followed by the order id in 32-digit "N" form. The status
			// report and notification helpers rebuild the same text.
			Assert.Equal("MSG" + orderId.ToString("N"), (string)pain.Descendants(Pain001 + "MsgId").Single());
			Assert.Equal("15.00", (string)pain.Descendants(Pain001 + "CtrlSum").Single());
			// End-to-end ids carry the payment identifications, in payment order.
			Assert.Equal(new[] { "P1", "P2" }, pain.Descendants(Pain001 + "EndToEndId").Select(e => (string)e));
		}

		[Fact]
		public void TemporaryFilesAreAddedListedAndCleared()
		{
			// Only report.xml is kept. notes.doc is refused with a warning whose message is its
			// file name.
			var added = this.Server.Run("AddFilesToTff", "tff", new { Files = new[] { File("report.xml", "<Document/>"), File("notes.doc", "x") } });
			Assert.Equal("notes.doc", (string)added.Single(r => (string)r["Type"] == "Warning")["Message"]);
			Assert.Equal(new[] { "report.xml" }, TffFiles("tff").Select(f => f.Item1));

			Completed(this.Server.Run("ClearTff", "tff"));
			Assert.Empty(TffFiles("tff"));
		}

		[Fact]
		public void DtaFileBecomesACommittedOrderWhoseFileIsTheDtaFile()
		{
			var orderId = Guid.NewGuid();
			// Two payments of four records each, joined by CRLF and ending with a trailing CRLF.
			// The amounts use a decimal comma.
			var dta = string.Join("\r\n", DtaPayment("DTA0000000000001", "123,45"), DtaPayment("DTA0000000000002", "10,00")) + "\r\n";

			// A single command creates the payments and the order from the DTA file, then commits
			// the order.
			var replies = this.Server.Run("ImportDtaOrder", "dta", new { OrderId = orderId, DebtorIban, Title = "DTA", Text = "t", IsSalary = false, DtaFile = File("order.dta", dta) });
			Assert.Equal("UnsetAccount", (string)replies.Single(r => (string)r["Type"] == "Warning")["Code"]);
			Completed(replies);

			var payments = Events(this.Server.Run("GetOrderPayments", "dta", new { OrderId = orderId }), "PaymentsContent").Single()["Payments"];
			Assert.Equal(new[] { "DTA0000000000001", "DTA0000000000002" }, payments.Select(p => (string)p["Identification"]));
			// The comma amount "123,45" comes back as 123.45.
			Assert.Equal(123.45m, (decimal)payments.First()["Amount"]);

			Completed(this.Server.Run("GenerateOrder", "dta", new { OrderId = orderId }));
			// Generating this order writes the imported DTA text into the folder byte for byte.
			Assert.Equal(dta, TffFiles("dta").Single().Item2);
		}

		[Fact]
		public void AccountsAreAddedModifiedListedAndRemoved()
		{
			// "CH93" is not a valid IBAN, so only the first account is added.
			var added = this.Server.Run("AddAccounts", "accounts", new { Accounts = new[] { Account(DebtorIban, "Main"), Account("CH93", "Invalid") } });
			Assert.Equal(new[] { DebtorIban }, Events(added, "OperationValidElements").Single()["Elements"].Values<string>());

			Completed(this.Server.Run("ModifyAccount", "accounts", new { Iban = DebtorIban, NewAccountInfo = Account(DebtorIban, "Salaries") }));
			Assert.Equal("Salaries", (string)Events(this.Server.Run("GetAccounts", "accounts"), "AccountsInfo").Single()["Accounts"].Single()["Title"]);

			var removed = this.Server.Run("RemoveAccounts", "accounts", new { Ibans = new[] { DebtorIban } });
			Assert.Equal(new[] { DebtorIban }, Events(removed, "OperationValidElements").Single()["Elements"].Values<string>());
			// With no accounts left, not even an empty AccountsInfo event is sent.
			Assert.Empty(Events(this.Server.Run("GetAccounts", "accounts"), "AccountsInfo"));
		}

		[Fact]
		public void BvrsAreReadFromAV11FileAndAcknowledged()
		{
			// Two V11 lines with amounts in cents: 0000012345 is 123.45, and 0000000500 is 5.00.
			var v11 = V11Line("210000000003139471430009017", "0000012345") + "\r\n" + V11Line("000000000000000000012345676", "0000000500") + "\r\n";
			Completed(this.Server.Run("ProcessBvrs", "bvrs", new { Files = new[] { File("esr.v11", v11) } }));

			var received = Events(this.Server.Run("GetBvrs", "bvrs", new { BvrsStatus = "Received" }), "BvrNotifications").Single()["Notifications"];
			// Notifications come back in file order, with cents turned into francs.
			Assert.Equal(new[] { 123.45m, 5m }, received.Select(b => (decimal)b["Amount"]));

			var first = (string)received.First()["Identification"];
			// Acknowledges only the first notification, leaving one still received.
			Completed(this.Server.Run("AckBvrs", "bvrs", new { BvrsIds = new[] { first } }));
			Assert.Equal(first, (string)Events(this.Server.Run("GetAcknowledgedBvrs", "bvrs"), "BvrNotifications").Single()["Notifications"].Single()["Identification"]);
			Assert.Single(Events(this.Server.Run("GetBvrs", "bvrs", new { BvrsStatus = "Received" }), "BvrNotifications").Single()["Notifications"]);
		}

		[Fact]
		public void StatusReportAcceptsAndRejectsTheOrdersPayments()
		{
			var orderId = Guid.NewGuid();
			var pain = this.GenerateOrder("status", orderId, Payment("P1", 10.25m), Payment("P2", 4.75m));

			// The status report rejects P2 and accepts the other payment.
			var replies = this.Server.Run("ProcessStatusReports", "status", new { Files = new[] { File("status.xml", Pain002(orderId, pain, "P2")) } });
			var changes = Events(replies, "OrderPaymentsChanged").ToList();
			// Each status change arrives as its own event with its new status and ids, formatted
			// as "status:ids". Accepted comes before Rejected.
			Assert.Equal(new[] { "Accepted:P1", "Rejected:P2" }, changes.Select(c => (string)c["NewStatus"] + ":" + string.Join(",", c["PaymentsIdentifications"].Values<string>())));

			var reports = Events(this.Server.Run("GetStatusReports", "status", new { OrderId = orderId, PaymentsIds = new[] { "P1", "P2" } }), "PaymentStatusReports").Single();
			// The rejected payment's report holds the AddtlInf text given in the pain.002 as its
			// only message.
			Assert.Equal("Wrong account", (string)reports["StatusReports"].Last()["Messages"].Single()["Information"]);
		}

		[Fact]
		public void NotificationMarksAcceptedPaymentsExecuted()
		{
			var orderId = Guid.NewGuid();
			var pain = this.GenerateOrder("notifications", orderId, Payment("P1", 10.25m));
			// With no rejected id, the report accepts the whole order, so P1 is accepted before
			// the notification arrives.
			Completed(this.Server.Run("ProcessStatusReports", "notifications", new { Files = new[] { File("status.xml", Pain002(orderId, pain, null)) } }));

			// The camt.054 debits P1 by its end-to-end id, which moves the payment from accepted
			// to executed.
			var replies = this.Server.Run("ProcessNotifications", "notifications", new { Files = new[] { File("camt054.xml", Camt054(orderId, pain, "P1")) } });
			var change = Events(replies, "OrderPaymentsChanged").Single();
			Assert.Equal("Executed", (string)change["NewStatus"]);
			Assert.Equal(new[] { "P1" }, change["PaymentsIdentifications"].Values<string>());
			// An order whose payments are all executed can be archived.
			Completed(this.Server.Run("ArchiveOrder", "notifications", new { OrderId = orderId }));
		}

		[Fact]
		public void StatementsAreStoredAndListed()
		{
			Completed(this.Server.Run("ProcessStatements", "statements", new { Files = new[] { File("camt053.xml", Camt053) } }));

			var statement = Events(this.Server.Run("GetStatements", "statements"), "Statements").Single()["Statements"].Single();
			// SequenceNo is read from ElctrncSeqNb, and the closing amount from the CLBD balance.
			Assert.Equal(7, (int)statement["SequenceNo"]);
			Assert.Equal(989.75m, (decimal)statement["Balance"]["ClosingAmount"]);
			// The communication comes from the unstructured remittance text; the key is read with
			// the spelling the server sends.
			Assert.Equal("Invoice 42", (string)statement["Statements"].Single()["RemittanceInformartion"]["Communication"]);
		}

		[Fact]
		public void OrderIsTransmittedAndBankFilesRetrievedThroughPostFinance()
		{
			var orderId = Guid.NewGuid();
			// Leaves one generated order waiting to be transmitted.
			this.GenerateOrder("transmission", orderId, Payment("P1", 10.25m));
			// Places a statement file in the folder the fixture's bank server serves, for
			// RetrieveServerFiles to fetch.
			System.IO.File.WriteAllText(Path.Combine(this.Server.Root, "postfinance", "Statement", "camt053.xml"), Camt053);

			// The first login step returns a challenge that the passcode must answer.
			var challenge = Events(this.Server.Run("LoginPostFinance", "transmission", new { EFinanceNumber = "12345678", User = "user", Password = "secret" }), "PostFinanceChallenge").Single()["Challenge"];
			// A wrong passcode yields an IncorrectPasscode warning and no session, so a fresh
			// challenge is requested.
			var wrong = this.Server.Run("LoginPostFinancePasscode", "transmission", new { Challenge = challenge, Passcode = "00000000" });
			Assert.Equal("IncorrectPasscode", (string)wrong.Single(r => (string)r["Type"] == "Warning")["Code"]);
			challenge = Events(this.Server.Run("LoginPostFinance", "transmission", new { EFinanceNumber = "12345678", User = "user", Password = "secret" }), "PostFinanceChallenge").Single()["Challenge"];
			// The passcode the test server accepts is the challenge text reversed.
			var passcode = new string(((string)challenge["Challenge"]).Reverse().ToArray());
			var session = Events(this.Server.Run("LoginPostFinancePasscode", "transmission", new { Challenge = challenge, Passcode = passcode }), "LoginSession").Single()["Session"];

			Completed(this.Server.Run("Transmit", "transmission", new { Session = session }));
			// The single uploaded file contains the order's message id, so the order's pain.001
			// was sent.
			Assert.Contains("MSG" + orderId.ToString("N"), System.IO.File.ReadAllText(Directory.GetFiles(Path.Combine(this.Server.Root, "postfinance", "uploads")).Single()));
			// After transmission, the order's state is Automatically.
			Assert.Equal("Automatically", (string)Events(this.Server.Run("GetOrders", "transmission"), "OrdersInfo").Single()["Orders"].Single()["TransmissionState"]);

			Completed(this.Server.Run("RetrieveServerFiles", "transmission", new { Session = session, FilesType = "Statement" }));
			// The retrieved statement lands in this issuer's temporary files folder under its
			// server name.
			Assert.Equal(new[] { "camt053.xml" }, TffFiles("transmission").Select(f => f.Item1));
			Completed(this.Server.Run("Logout", "transmission", new { Session = session }));

			// A mobile session the bank doesn't know gets the expiry warning alone.
			var expired = this.Server.Run("MobileSessionPostFinance", "transmission", new { Session = new { TempSessionId = "unknown" } });
			// An unknown session gets exactly one warning, SessionExpired.
			Assert.Equal(new[] { "SessionExpired" }, expired.Where(r => (string)r["Type"] == "Warning").Select(r => (string)r["Code"]));
		}

		[Fact]
		public void StorePasswordIsCheckedBeforeEachCommand()
		{
			// Sets a password on this issuer's store; every later command must send it in its
			// UserConfig.
			Completed(this.Server.Run("SetPassword", "password", new { NewPassword = "pw" }));

			// A wrong password is refused with a single Error reply.
			var refused = this.Server.Run("GetOrders", "password", new { UserConfig = new { Password = "wrong" } }).Single();
			Assert.Equal("Error", (string)refused["Type"]);
			Assert.EndsWith("IncorrectPassword", (string)refused["Code"]);
			Completed(this.Server.Run("GetOrders", "password", new { UserConfig = new { Password = "pw" } }));
		}

		[Fact]
		public void FluxSubscribersGetACopyOfOtherClientsCommands()
		{
			// Address on the fixture's client where flux copies are delivered.
			var subscriber = this.Server.Client.Url + "flux";
			// Subscribing from the subscriber address means later commands from the default client
			// are copied to it.
			Completed(this.Server.Run("SubscribeToFlux", "fluxes", new { FluxType = "Messages" }, subscriber));

			var replies = this.Server.Run("CreatePayments", "fluxes", new { Payments = new[] { Payment("P1", 10.25m) } });
			// Picks the flux reply tied to the CreatePayments command by its CommandId.
			var flux = this.Server.Next(r => r["CommandId"].Equals(replies[0]["CommandId"]) && (string)r["Type"] == "Flux")["FluxEvent"];
			Assert.Equal("Messages", (string)flux["Type"]);
			Assert.Equal("CreatePayments", (string)flux["Command"]["Type"]);
			// The copy repeats the command and its events in the order they were sent.
			Assert.Equal(new[] { "ValidationReport", "OperationValidElements" }, flux["Events"].Select(e => (string)e["Type"]));

			// Unsubscribes so that later tests in the class receive no copies.
			Completed(this.Server.Run("UnsubscribeFromFlux", "fluxes", new { FluxType = "Messages" }, subscriber));
		}

		[Fact]
		public void ServerAnswersEchoAndRefusesUnknownTypesAndBadUserConfigs()
		{
			Assert.StartsWith("Gardemex Payment - Status: running", this.Server.Get("echo"));
			// An unknown command type is refused with HTTP 403 and is never run.
			Assert.Equal(HttpStatusCode.Forbidden, this.Server.Put("exec", this.Server.Command("Teleport", "refused").ToString()));

			var badLanguage = this.Server.Command("GetOrders", "refused");
			// A UserConfig with an unknown language is also refused with 403.
			badLanguage["UserConfig"]["Language"] = "Klingon";
			Assert.Equal(HttpStatusCode.Forbidden, this.Server.Put("exec", badLanguage.ToString()));

			// A client that goes away before its request line ends leaves the server serving others.
			var route = new Uri(this.Server.Route);
			using (var client = new System.Net.Sockets.TcpClient(route.Host, route.Port))
			{
				// Sends only the 5 bytes "GET /", then closes the connection at the end of the
				// using block.
				client.GetStream().Write(Encoding.ASCII.GetBytes("GET /"), 0, 5);
			}
			// The server still answers after the broken request.
			Assert.StartsWith("Gardemex Payment - Status: running", this.Server.Get("echo"));
		}

		[Fact]
		public void VersionOptionPrintsTheApiVersion()
		{
			// Starts a separate shell process with -v and reads all of its output before waiting
			// for it to exit.
			using (var process = this.Server.Start("-v"))
			{
				var output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				Assert.Matches(@"Quanotra\.Payment\.Shell\.exe - (Debug|Release), Version: 1\.0\.0", output);
			}
		}

		private JObject Payment(string id, decimal amount)
		{
			// A valid payment that differs only by id and amount. A zero amount is what makes a
			// payment fail validation above.
			return JObject.FromObject(new
			{
				Identification = id,
				Type = "IsrPayment",
				Debtor = new { Name = "Muster AG", Account = new { Iban = DebtorIban }, FinancialInstitution = new { Bic = "UBSWCHZH80A" } },
				Creditor = new { Name = "Beispiel GmbH", Address = new { StreetName = "Bahnhofstrasse", BuildingNumber = "1", Postcode = "8001", TownName = "Zurich", Country = "CH" }, Account = new { Number = "01-162-8" } },
				Amount = amount,
				Currency = "CHF",
				RemittanceInformation = new { ReferenceNumber = "210000000003139471430009017" },
				RequestedExecutionDate = new DateTime(2026, 3, 2)
			});
		}

		private static object Account(string iban, string title)
		{
			// Manual transmission mode with no credentials.
			return new { Iban = iban, Title = title, Description = "", TransmissionMode = "Manual" };
		}

		private static object File(string name, string content)
		{
			// Files travel as their name plus the content as UTF-8 bytes in base64.
			return new { FileName = name, Content = Convert.ToBase64String(Encoding.UTF8.GetBytes(content)) };
		}

		private static IEnumerable<JToken> Events(IEnumerable<JObject> replies, string type)
		{
			// Keeps only replies of type Event whose inner type matches, and returns the inner
			// event.
			return replies.Where(r => (string)r["Type"] == "Event" && (string)r["Event"]["Type"] == type).Select(r => r["Event"]);
		}

		private static void Completed(List<JObject> replies)
		{
			// Success is judged only by the last reply, so warnings before it are allowed.
			Assert.Equal("Completed", (string)replies.Last()["Type"]);
		}

		private IEnumerable<string> PendingPayments(string issuer)
		{
			// Flattens the payments of every PaymentsContent event into their identifications.
			return Events(this.Server.Run("GetPendingPayments", issuer), "PaymentsContent").SelectMany(e => e["Payments"]).Select(p => (string)p["Identification"]);
		}

		private List<Tuple<string, string>> TffFiles(string issuer)
		{
			// Each file becomes a pair of name and UTF-8 content decoded from base64.
			return Events(this.Server.Run("GetTffFiles", issuer), "FileContent")
				.Select(e => Tuple.Create((string)e["File"]["FileName"], Encoding.UTF8.GetString(Convert.FromBase64String((string)e["File"]["Content"]))))
				.ToList();
		}

		/// <summary>
		/// Creates the payments, puts them in a committed order and generates its pain.001 (read back from the TFF).
		/// </summary>
		private XDocument GenerateOrder(string issuer, Guid orderId, params JObject[] payments)
		{
			// The ids are taken from the payments themselves, so AddPayments puts all of them into
			// the order.
			var ids = payments.Select(p => (string)p["Identification"]).ToArray();
			Completed(this.Server.Run("CreatePayments", issuer, new { Payments = payments }));
			Completed(this.Server.Run("CreateOrder", issuer, new { OrderId = orderId, DebtorIban, Title = "Order", Text = "t", IsSalary = false }));
			Completed(this.Server.Run("AddPayments", issuer, new { OrderId = orderId, PaymentsIdentifications = ids }));
			Completed(this.Server.Run("CommitOrder", issuer, new { OrderId = orderId }));
			Completed(this.Server.Run("GenerateOrder", issuer, new { OrderId = orderId }));
			// Single requires the issuer's folder to hold no other file, so each issuer generates
			// one order at most.
			var file = TffFiles(issuer).Single();
			// The generated file is named after the order id in "N" form.
			Assert.Equal(orderId.ToString("N") + ".pain.001.xml", file.Item1);
			return XDocument.Parse(file.Item2);
		}

		/// <summary>
		/// A pain.002 answering the order's pain.001: the given payment rejected, the others accepted.
		/// </summary>
		private static string Pain002(Guid orderId, XDocument pain, string rejected)
		{
			// Builds the status report in its own namespace. The ids that link it back to the
			// order are taken from the generated pain.001.
			XNamespace ns = "urn:iso:std:iso:20022:tech:xsd:pain.002.001.03";
			// With no rejected id, there are no transaction details, and group and payment-info
			// statuses are ACCP. Otherwise both are PART, with one RJCT entry.
			var transactions = rejected == null ? new XElement[0] : new[]
			{
				new XElement(ns + "TxInfAndSts",
					new XElement(ns + "OrgnlEndToEndId", rejected),
					new XElement(ns + "TxSts", "RJCT"),
					new XElement(ns + "StsRsnInf", new XElement(ns + "Rsn", new XElement(ns + "Cd", "AC01")), new XElement(ns + "AddtlInf", "Wrong account")),
					new XElement(ns + "OrgnlTxRef", new XElement(ns + "Cdtr", new XElement(ns + "Nm", "Beispiel GmbH"))))
			};
			// OrgnlPmtInfId is copied from the pain.001's single PmtInfId, so the report matches
			// that payment block.
			return new XDocument(new XElement(ns + "Document", new XElement(ns + "CstmrPmtStsRpt",
				new XElement(ns + "GrpHdr", new XElement(ns + "MsgId", "STS1"), new XElement(ns + "CreDtTm", "2026-03-02T10:00:00")),
				new XElement(ns + "OrgnlGrpInfAndSts", new XElement(ns + "OrgnlMsgId", "MSG" + orderId.ToString("N")), new XElement(ns + "OrgnlMsgNmId", "pain.001"), new XElement(ns + "GrpSts", rejected == null ? "ACCP" : "PART")),
				new XElement(ns + "OrgnlPmtInfAndSts", new XElement(ns + "OrgnlPmtInfId", (string)pain.Descendants(Pain001 + "PmtInfId").Single()), new XElement(ns + "PmtInfSts", rejected == null ? "ACCP" : "PART"), transactions)))).ToString();
		}

		/// <summary>
		/// A camt.054 debit notification of the given payment of the order.
		/// </summary>
		private static string Camt054(Guid orderId, XDocument pain, string paymentId)
		{
			// Debits 10.25 CHF, the amount of P1 in the notification test.
			XNamespace ns = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.04";
			// MsgId, PmtInfId and EndToEndId tie the booked entry to the order, its payment block
			// and the payment.
			return new XDocument(new XElement(ns + "Document", new XElement(ns + "BkToCstmrDbtCdtNtfctn",
				new XElement(ns + "GrpHdr", new XElement(ns + "MsgId", "NTF1"), new XElement(ns + "CreDtTm", "2026-03-03T10:00:00")),
				new XElement(ns + "Ntfctn", new XElement(ns + "Id", "N1"), new XElement(ns + "CreDtTm", "2026-03-03T10:00:00"),
					new XElement(ns + "Acct", new XElement(ns + "Id", new XElement(ns + "IBAN", DebtorIban))),
					new XElement(ns + "Ntry", new XElement(ns + "Amt", new XAttribute("Ccy", "CHF"), "10.25"), new XElement(ns + "CdtDbtInd", "DBIT"), new XElement(ns + "Sts", "BOOK"),
						new XElement(ns + "BookgDt", new XElement(ns + "Dt", "2026-03-03")), new XElement(ns + "ValDt", new XElement(ns + "Dt", "2026-03-03")), new XElement(ns + "AcctSvcrRef", "R1"),
						new XElement(ns + "BkTxCd"),
						new XElement(ns + "NtryDtls", new XElement(ns + "TxDtls", new XElement(ns + "Refs",
							new XElement(ns + "MsgId", "MSG" + orderId.ToString("N")),
							new XElement(ns + "PmtInfId", (string)pain.Descendants(Pain001 + "PmtInfId").Single()),
							new XElement(ns + "EndToEndId", paymentId))))))))).ToString();
		}

		/// <summary>
		/// A statement with sequence number 7, an opening balance of 1000.00 and a closing balance
		/// of 989.75, and one 10.25 debit whose unstructured remittance text is "Invoice 42".
		/// </summary>
		private const string Camt053 = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<Document xmlns=""urn:iso:std:iso:20022:tech:xsd:camt.053.001.04"">
  <BkToCstmrStmt>
    <GrpHdr><MsgId>STMT-1</MsgId><CreDtTm>2026-03-03T08:00:00</CreDtTm></GrpHdr>
    <Stmt>
      <Id>STMT-2026-03-03</Id><ElctrncSeqNb>7</ElctrncSeqNb><CreDtTm>2026-03-03T08:00:00</CreDtTm>
      <FrToDt><FrDtTm>2026-03-02T00:00:00</FrDtTm><ToDtTm>2026-03-02T23:59:59</ToDtTm></FrToDt>
      <Acct><Id><IBAN>CH9300762011623852957</IBAN></Id><Ownr><Nm>Muster AG</Nm></Ownr></Acct>
      <Bal><Tp><CdOrPrtry><Cd>OPBD</Cd></CdOrPrtry></Tp><Amt Ccy=""CHF"">1000.00</Amt><CdtDbtInd>CRDT</CdtDbtInd><Dt><Dt>2026-03-02</Dt></Dt></Bal>
      <Bal><Tp><CdOrPrtry><Cd>CLBD</Cd></CdOrPrtry></Tp><Amt Ccy=""CHF"">989.75</Amt><CdtDbtInd>CRDT</CdtDbtInd><Dt><Dt>2026-03-02</Dt></Dt></Bal>
      <Ntry>
        <Amt Ccy=""CHF"">10.25</Amt><CdtDbtInd>DBIT</CdtDbtInd><Sts>BOOK</Sts><BookgDt><Dt>2026-03-02</Dt></BookgDt><AcctSvcrRef>REF-1</AcctSvcrRef>
        <NtryDtls><TxDtls>
          <Refs><AcctSvcrRef>TX-1</AcctSvcrRef></Refs><Amt Ccy=""CHF"">10.25</Amt><CdtDbtInd>DBIT</CdtDbtInd>
          <RltdPties><Cdtr><Nm>Beispiel GmbH</Nm></Cdtr></RltdPties><RmtInf><Ustrd>Invoice 42</Ustrd></RmtInf>
        </TxDtls></NtryDtls>
      </Ntry>
    </Stmt>
  </BkToCstmrStmt>
</Document>";

		/// <summary>
		/// The four 128-character records of a DTA TA 827 payment from DebtorIban to a Swiss IBAN.
		/// </summary>
		private static string DtaPayment(string id, string amount)
		{
			// Records 01 to 04 joined by CRLF. Each field pair is an offset and text placed by
			// Record.
			return string.Join("\r\n",
				Record("01", 2, "260302", 8, "483", 31, "762", 48, "8270", 53, id, 69, DebtorIban, 99, "CHF", 102, amount),
				Record("02", 2, "Muster AG", 26, "Bahnhofstrasse 1", 50, "8001 Zurich"),
				Record("03", 2, "/C/CH5604835012345678009", 32, "Beispiel GmbH", 56, "Seestrasse 2", 80, "8002 Zurich"),
				Record("04", 2, "Invoice 42"));
		}

		/// <summary>
		/// A 100-character V11 type 3 credit record for participant 01-162-8.
		/// </summary>
		private static string V11Line(string reference, string cents)
		{
			// Builds the 128-character record, then cuts it to 100. The last field, "0000" at
			// offset 96, ends exactly at 100. The reference fills offsets 12 to 38, and the cents
			// fill offsets 39 to 48.
			return Record("002", 3, "010001628", 12, reference, 39, cents, 49, "0000000000", 59, "260302260302260302", 77, "000000000", 86, "0", 96, "0000").Substring(0, 100);
		}

		private static string Record(string type, params object[] fields)
		{
			// Starts from the type padded with spaces to 128 characters; every later field
			// overwrites part of that padding.
			var record = new StringBuilder(type.PadRight(128));
			// fields holds pairs: an int offset followed by the string to place there.
			for (int i = 0; i < fields.Length; i += 2)
			{
				var text = (string)fields[i + 1];
				// Removing as many characters as are inserted keeps the record at 128 characters.
				// For example, "Invoice 42" at offset 2 replaces characters 2 to 11. A field that
				// runs past the end makes Remove throw.
				record.Remove((int)fields[i], text.Length).Insert((int)fields[i], text);
			}
			return record.ToString();
		}
	}
}

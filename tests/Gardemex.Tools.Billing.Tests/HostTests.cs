/*
 * Runs the billing host executable as a child process on invoice XML files written to a per-test
 * temp folder, then checks what it leaves there: the invoice's .log, the order files in the LSV+
 * or Debit Direct folder, and their JSON history files. WriteInvoice builds each invoice from a
 * template whose id, amount and due date decide the expected output. Run starts the tool for one
 * verb and one invoice and fails the test on a nonzero exit, and FirstLogLine reads the result
 * back. xUnit makes a new instance for each test, so the constructor and Dispose give every test
 * its own empty folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace Gardemex.Tools.Billing.Tests
{
    /// <summary>
    /// Runs the LSV+ and Debit Direct jobs through the start (Gardemex.Tools.Billing.Host.exe) on
    /// invoices written to a fresh folder.
    /// </summary>
    public sealed class HostTests : IDisposable
    {
        /// <summary>
        /// Invoices, logs and the text order files are written and read as ISO-8859-1, so the ü in
        /// Zürich is a single byte and matches the Contains check.
        /// </summary>
        private static readonly Encoding Iso = Encoding.GetEncoding("iso-8859-1");
        /// <summary>
        /// Every element lookup in the Debit Direct XML goes through this namespace; unqualified
        /// names would find nothing.
        /// </summary>
        private static readonly XNamespace Pain = "http://www.six-interbank-clearing.com/de/pain.008.001.02.ch.03.xsd";

        /// <summary>
        /// The GUID in "N" form keeps folder names apart across test instances.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "billing-" + Guid.NewGuid().ToString("N"));

        public HostTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // Recursive, because the tool adds subfolders with files to the test folder.
            Directory.Delete(folder, true);
        }

        [Fact]
        public void LsvAddTwoThenRemoveOne()
        {
            // Both invoices are due in ten days; a past due date, as in ErrorsGoToTheLog, turns
            // the run into an error.
            WriteInvoice("4100", 107.70m, DateTime.Today.AddDays(10));
            WriteInvoice("4101", 53.85m, DateTime.Today.AddDays(10));

            Run("add-lsv+", "inv_4100");
            Run("add-lsv+", "inv_4101");
            // Removing 4100 after both were added must leave an order holding only 4101.
            Run("lsv+-sub", "inv_4100");

            // After each successful add the first log line reads id;1;0, and removing 4100 later
            // leaves that line as it was.
            Assert.Equal("4100;1;0", FirstLogLine("inv_4100"));
            Assert.Equal("4101;1;0", FirstLogLine("inv_4101"));
            // The order file name joins today's date with ABC12, the SenderID in the invoice's Lsv
            // block.
            var lsv = File.ReadAllText(Path.Combine(folder, "LSV+", DateTime.Today.ToString("yyyy-MM-dd") + " LSV+ ABC12.txt"), Iso);
            Assert.Equal(588 + 43, lsv.Length);
            Assert.StartsWith("875", lsv);
            Assert.Contains("Zürich", lsv);
            // The reference of 4101: the invoice template puts the id between leading zeros and a
            // trailing 6.
            Assert.Contains("000000000000000000000041016", lsv);
            // The text after the first 588 characters ends with the amount of 4101, 53.85 written
            // with a decimal comma.
            Assert.EndsWith("0000000000053,85", lsv.Substring(588));
            var history = File.ReadAllText(Path.Combine(folder, "LSV+", "history.json"));
            Assert.Contains("\"4101\"", history);
            Assert.DoesNotContain("\"4100\"", history);
        }

        [Fact]
        public void DebitDirectAddTwoThenRemoveOne()
        {
            WriteInvoice("4100", 107.70m, DateTime.Today.AddDays(10));
            WriteInvoice("4101", 53.85m, DateTime.Today.AddDays(10));

            Run("add-dd", "inv_4100");
            Run("add-dd", "inv_4101");
            Run("dd-sub", "inv_4100");

            Assert.Equal("4100;1;0", FirstLogLine("inv_4100"));
            Assert.Equal("4101;1;0", FirstLogLine("inv_4101"));
            // This file is named after the SenderID in the DebitDirect block, not the one in the
            // Lsv block.
            var ddPath = Path.Combine(folder, "Debit Direct", DateTime.Today.ToString("yyyy-MM-dd") + " Debit Direct 41101000000123456.dd");
            var records = File.ReadAllLines(ddPath, Iso);
            // The two characters at offset 35 must read 00, 47 and 97 in that order, and every
            // record must be 700 characters long.
            Assert.Equal(new[] { "00", "47", "97" }, records.Select(r => r.Substring(35, 2)));
            Assert.All(records, r => Assert.Equal(700, r.Length));
            Assert.Equal("000001", records[1].Substring(37, 6));
            // 53.85 appears as the 13-digit figure 5385 without a separator.
            Assert.Contains("0000000005385", records[2]);

            // The pain.008 XML lies beside the .dd file under the same name with .xml added and
            // must hold a single transaction.
            var xml = XDocument.Load(ddPath + ".xml");
            var transaction = xml.Descendants(Pain + "DrctDbtTxInf").Single();
            Assert.Equal("53.85", (string) transaction.Element(Pain + "InstdAmt"));
            Assert.Equal("CHF", (string) transaction.Element(Pain + "InstdAmt").Attribute("Ccy"));
            Assert.Equal("000000000000000000000041016", transaction.Descendants(Pain + "Ref").Single().Value);
            Assert.Equal("CH9300762011623852957", transaction.Element(Pain + "DbtrAcct").Descendants(Pain + "IBAN").Single().Value);
            Assert.Equal("Zürich", xml.Descendants(Pain + "Cdtr").Single().Descendants(Pain + "TwnNm").Single().Value);
            // The requested collection date is the invoice's due date.
            Assert.Equal(DateTime.Today.AddDays(10).ToString("yyyy-MM-dd"), (string) xml.Descendants(Pain + "ReqdColltnDt").Single());
            Assert.Equal("1", (string) xml.Descendants(Pain + "GrpHdr").Single().Element(Pain + "NbOfTxs"));

            var history = File.ReadAllText(Path.Combine(folder, "Debit Direct", "history.json"));
            Assert.Contains("\"4101\"", history);
            Assert.DoesNotContain("\"4100\"", history);
            var orders = File.ReadAllText(Path.Combine(folder, "Debit Direct", "order_history.json"));
            // The check runs on the raw JSON text, so a change in property order or spacing fails
            // it even if the data is the same.
            Assert.Contains(DateTime.Today.AddDays(10).ToString("yyMMdd") + ",\"Orders\":[1]", orders);

            // A new due date moves the file's only bill to another order of the same file.
            WriteInvoice("4101", 53.85m, DateTime.Today.AddDays(20));
            // Same id again: record [2] still holds the single amount, so the bill is replaced,
            // not added.
            Run("add-dd", "inv_4101");
            Assert.Contains("0000000005385", File.ReadAllLines(ddPath, Iso)[2]);
            Assert.Equal(DateTime.Today.AddDays(20).ToString("yyyy-MM-dd"), (string) XDocument.Load(ddPath + ".xml").Descendants(Pain + "ReqdColltnDt").Single());
        }

        /// <summary>
        /// An amount with a comma as decimal separator is refused, not read a hundredfold.
        /// </summary>
        [Fact]
        public void CommaAmountIsADecimalError()
        {
            WriteInvoice("4300", 10.00m, DateTime.Today.AddDays(10));
            var invoice = Path.Combine(folder, "inv_4300.xml");
            // Only the amount fields contain "10.00" (net 9.29 and tax 0.71 are other strings), so
            // only the amounts get a comma.
            File.WriteAllText(invoice, File.ReadAllText(invoice, Iso).Replace("10.00", "10,00"), Iso);

            Run("add-lsv+", "inv_4300");

            // The log line still starts with the id, followed by 0 and code 3.
            Assert.Equal("4300;0;3", FirstLogLine("inv_4300"));
        }

        /// <summary>
        /// A past due date and a missing invoice file end in an error line and the user message in
        /// the invoice's .log, and no order file is written.
        /// </summary>
        [Theory]
        [InlineData("add-lsv+", true, "4200;0;2")]
        [InlineData("add-dd", true, "4200;0;2")]
        [InlineData("add-dd", false, "4200;0;11")]
        public void ErrorsGoToTheLog(string verb, bool writeInvoice, string firstLine)
        {
            // When no file is written the tool gets a missing invoice, which for add-dd gives code
            // 11 instead of 2.
            if (writeInvoice)
            {
                WriteInvoice("4200", 10.00m, DateTime.Today.AddDays(-1));
            }

            Run(verb, "inv_4200");

            Assert.Equal(firstLine, FirstLogLine("inv_4200"));
            // The user message sits between double braces somewhere in the log.
            Assert.Matches(@"\{\{.+\}\}", File.ReadAllText(Path.Combine(folder, "inv_4200.log"), Iso));
            // Neither order folder exists, so the failed run wrote no order file.
            Assert.False(Directory.Exists(Path.Combine(folder, "LSV+")) || Directory.Exists(Path.Combine(folder, "Debit Direct")));
        }

        private string FirstLogLine(string name)
        {
            return File.ReadLines(Path.Combine(folder, name + ".log"), Iso).First();
        }

        /// <summary>
        /// Starts the exe under Mono with TMP set, inside xvfb-run when no display is given.
        /// </summary>
        private void Run(string verb, string invoice)
        {
            // CodeBase is a file URI; LocalPath turns it into a path mono can run.
            var exe = new Uri(typeof(Host.Program).Assembly.CodeBase).LocalPath;
            var arguments = string.Format("\"{0}\" {1} \"{2}\"", exe, verb, Path.Combine(folder, invoice));
            // Without an X display, xvfb-run -a picks a free display number and runs mono inside a
            // virtual one.
            var display = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY"));
            var start = new ProcessStartInfo(display ? "mono" : "xvfb-run", display ? arguments : "-a mono " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.EnvironmentVariables["TMP"] = folder;

            using (var process = Process.Start(start))
            {
                // Stdout is read asynchronously while stderr is read to its end; reading the two
                // streams one after the other could deadlock if the child filled the pipe nobody
                // reads.
                var output = process.StandardOutput.ReadToEndAsync();
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, output.Result + error);
            }
        }

        private void WriteInvoice(string id, decimal amount, DateTime dueDate)
        {
            // The 7.7% tax is worked back from the gross amount: 107.70 / 1.077 gives 100.00 net
            // and 7.70 tax; 53.85 gives 50.00 and 3.85.
            var net = Math.Round(amount / 1.077m, 2);
            var tax = string.Format(
                "<Rate>7.7</Rate><Amount>{0}</Amount><BaseAmountExclusiveTax>{1}</BaseAmountExclusiveTax><BaseAmountInclusiveTax>{2}</BaseAmountInclusiveTax>",
                amount - net, net, amount);
            // One body feeds both jobs. The Lsv and DebitDirect blocks give each its SenderID and
            // accounts, and {0} appears in DocumentID, FreeText and the ESR reference.
            var body = string.Format(@"<Body><DeliveryInfo><BillerID>41010000000000001</BillerID></DeliveryInfo>
<Bill><Header><DocumentType>BILL</DocumentType><DocumentID>{0}</DocumentID><DocumentDate>{1:yyyy-MM-dd}</DocumentDate><FreeText>Invoice {0}</FreeText><Currency>CHF</Currency>
<SenderParty><PartyType><Address><CompanyName>Biller AG</CompanyName><Address1>Hauptstrasse 1</Address1><ZIP>8000</ZIP><City>Zürich</City><Country>Schweiz</Country></Address></PartyType></SenderParty>
<ReceiverParty><PartyType><CustomerID>77</CustomerID><Address><CompanyName></CompanyName><FamilyName>Muster</FamilyName><GivenName>Hans</GivenName><Address1>Weg 2</Address1><ZIP>3000</ZIP><City>Bern</City><Country>CH</Country></Address></PartyType></ReceiverParty>
<PaymentInformation><PaymentDueDate>{2:yyyy-MM-dd}</PaymentDueDate><ESR><ESRCustomerNumber>01-12345-6</ESRCustomerNumber><ESRReferenceNumber>0000000000000000000000{0}6</ESRReferenceNumber></ESR></PaymentInformation></Header>
<LineItems><LineItem><AmountInclusiveTax>{3}</AmountInclusiveTax><AmountExclusiveTax>{4}</AmountExclusiveTax><Tax><TotalTax>{5}</TotalTax><TaxDetail>{6}</TaxDetail></Tax></LineItem></LineItems>
<Summary><Tax><TaxDetail>{6}</TaxDetail><TotalTax>{5}</TotalTax></Tax><TotalAmountExclusiveTax>{4}</TotalAmountExclusiveTax><TotalAmountInclusiveTax>{3}</TotalAmountInclusiveTax><Rounding>0</Rounding><TotalAmountDue>{3}</TotalAmountDue></Summary></Bill>
<Lsv><Mode>P</Mode><SenderID>ABC12</SenderID><DebAccount>CH9300762011623852957</DebAccount><CrAccount>CH4431999123000889012</CrAccount></Lsv>
<DebitDirect><SenderID>41101000000123456</SenderID><DebAccount>CH9300762011623852957</DebAccount><CrAccount>CH4431999123000889012</CrAccount><CustomerType>1</CustomerType></DebitDirect></Body>",
                id, DateTime.Today, dueDate, amount, net, amount - net, tax);
            // The file name inv_<id>.xml matches the name that Run gets without its extension.
            File.WriteAllText(Path.Combine(folder, "inv_" + id + ".xml"), body, Iso);
        }
    }
}

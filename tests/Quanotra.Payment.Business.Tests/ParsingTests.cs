/*
 * Tests the business layer's readers for Swiss payment files: DTA orders, ESR credits in camt.054
 * and V11 form, pain.002 status reports, camt.054 execution notifications and camt.053 statements.
 * Apart from the DTA parser, each reader is preceded by a classifier, which splits the input into
 * files it handles and UnsupportedFiles and then hands its classification to the matching parser.
 * Status reports and notifications also take payment file definitions, through which answers find
 * the file and the orders they refer to. The helpers build inputs inline: Record pads DTA records,
 * Document wraps ISO 20022 bodies and Zip packs files into one archive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Implementation;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Business.Bvr;
using Quanotra.Payment.Business.Dta;
using Quanotra.Payment.Business.Implementation;
using Quanotra.Payment.Business.Notification;
using Quanotra.Payment.Business.Payment;
using Quanotra.Payment.Business.Payment.Factories;
using Quanotra.Payment.Business.Payment.Generation;
using Quanotra.Payment.Business.Statement;
using Quanotra.Payment.Business.StatusReport;
using Quanotra.Payment.Model.Implementation;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Payment.Factories;
using Quanotra.Payment.Model.StatusReport;
using Quanotra.Payment.Storage.Implementation;
using Xunit;

namespace Quanotra.Payment.Business.Tests
{
	public class ParsingTests
	{
		static ParsingTests()
		{
			// The business layer builds on the other layers' registrations, so all four are
			// registered once before any Provide call.
			BaseInterfaceInitializer.Initialize();
			StorageInterfaceInitializer.Initialize();
			ModelInterfaceInitializer.Initialize();
			BusinessInterfaceInitializer.Initialize();
		}

		private static IUserConfig Config()
		{
			// All tests share this data path under the temp folder.
			return InterfaceProvider.Provide<IUserConfigFactory>().Create(
				"En", "tests", dataPath: Path.Combine(Path.GetTempPath(), "qpay-business-tests"));
		}

		private static IFile File(string name, string content)
		{
			return InterfaceProvider.Provide<IFileFactory>().Create(name, Encoding.UTF8.GetBytes(content));
		}

		/// <summary>
		/// The payment file definitions as the engine keeps them (stored as JSON).
		/// </summary>
		private static IPaymentFileDefinition Definition(IPaymentFileDefinition definition)
		{
			var factory = InterfaceProvider.Provide<IPaymentFileDefinitionFactory>();
			// The export and reimport give the tests a definition in the stored JSON form rather
			// than the live object.
			return factory.CreateFromJson(factory.ExportToJson(definition));
		}

		private static string Document(string ns, string body)
		{
			// The namespace is urn:iso:std:iso:20022:tech:xsd: followed by the message name passed
			// in, such as camt.054.001.04.
			return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Document xmlns=\"urn:iso:std:iso:20022:tech:xsd:" + ns + "\">" + body + "</Document>";
		}

		private static string Record(params string[] fields)
		{
			// PadRight only lengthens, so a record whose fields already exceed 128 characters is
			// left longer.
			var line = string.Concat(fields);
			return line.PadRight(128);
		}

		/// <summary>
		/// With the empty separator the four records follow each other without line breaks, so the
		/// file can only be split by record length.
		/// </summary>
		[Theory]
		[InlineData("\r\n")]
		[InlineData("")]
		public void ImportsADtaFile(string separator)
		{
			// TA 827 (domestic CHF payment), four 128-character records.
			var dta = string.Join(separator,
				Record("01", "260302", "4835".PadRight(12), "00000", "260301", "762".PadRight(7), "ABC12", "00001", "827", "0", "0",
					"ABC12DTA00000001", "CH9300762011623852957".PadRight(24), "      ", "CHF", "1234,50".PadRight(12)),
				Record("02", "Muster AG".PadRight(24), "Bahnhofstrasse 1".PadRight(24), "8001 Zuerich".PadRight(24), "".PadRight(24)),
				Record("03", "/C/", "CH5604835012345678009".PadRight(27), "Beispiel GmbH".PadRight(24), "Seeweg 2".PadRight(24),
					"3000 Bern".PadRight(24), "".PadRight(24)),
				Record("04", "Rechnung 42".PadRight(28), "".PadRight(84))) + separator;

			// Assert.Single also fails if the file yields no payment or more than one.
			var payment = Assert.Single(InterfaceProvider.Provide<IDtaParser>().Parse(Config(), File("order.dta", dta)));

			Assert.Equal("ABC12DTA00000001", payment.Identification);
			// The amount 1234,50 in the first record is written with a decimal comma and is read
			// as 1234.50.
			Assert.Equal(1234.50m, payment.Amount);
			Assert.Equal("CHF", payment.Currency);
			// The date 260302 in the first record, read as yyMMdd, becomes the requested execution
			// date.
			Assert.Equal(new DateTime(2026, 3, 2), payment.RequestedExecutionDate);
			// No record carries a reason text, and Reason comes back as Payment.
			Assert.Equal("Payment", payment.Reason);
			Assert.Equal("Muster AG", payment.Debtor.Name);
			Assert.Equal("CH9300762011623852957", payment.Debtor.Account.Iban);
			Assert.Equal("Beispiel GmbH", payment.Creditor.Name);
			Assert.Equal("CH5604835012345678009", payment.Creditor.Account.Iban);
			Assert.Equal("4835", payment.Creditor.FinancialInstitution.BankCode);
			// StartsWith, because the padded field may leave trailing spaces.
			Assert.StartsWith("Rechnung 42", payment.RemittanceInformation.Communication);
		}

		[Fact]
		public void ImportsADta830PaymentAtItsValueDate()
		{
			// TA 830 (foreign payment): zeros as processing date, the value date after the debit account.
			var dta = string.Join("\r\n",
				Record("01", "000000", "".PadRight(12), "00000", "260301", "762".PadRight(7), "ABC12", "00001", "830", "0", "0",
					"ABC12DTA00000002", "CH9300762011623852957".PadRight(24), "260305", "EUR", "250,00".PadRight(15)),
				Record("02", "".PadRight(12), "Muster AG".PadRight(24), "Bahnhofstrasse 1".PadRight(24), "8001 Zuerich".PadRight(24)),
				Record("03", "A", "".PadRight(24), "PSSTFRPPPAR"),
				Record("04", "/C/", "FR1420041010050500013".PadRight(21), "Exemple SARL".PadRight(24), "Rue de Rivoli 10".PadRight(24)),
				Record("05", "U", "Facture 7")) + "\r\n";

			var payment = Assert.Single(InterfaceProvider.Provide<IDtaParser>().Parse(Config(), File("order.dta", dta)));

			// The value date 260305 after the debit account gives 2026-03-05, although the
			// processing date is all zeros.
			Assert.Equal(new DateTime(2026, 3, 5), payment.RequestedExecutionDate);
			// For this record type the amount 250,00 sits in a field 15 characters wide.
			Assert.Equal(250m, payment.Amount);
			Assert.Equal("EUR", payment.Currency);
		}

		[Fact]
		public void RejectsABrokenDtaFile()
		{
			// 26xx02 is not a valid date, and the second record holds nothing but its type.
			var dta = Record("01", "26xx02") + "\r\n" + Record("02") + "\r\n";

			var e = Assert.Throws<Exceptions.ParsingException>(() => InterfaceProvider.Provide<IDtaParser>().Parse(Config(), File("order.dta", dta)));
			// The broken file ends in a ParsingException whose code ends in DtaProcessingError.
			Assert.EndsWith("DtaProcessingError", e.PaymentErrorCode);
		}

		/// <summary>
		/// The 27-digit reference shared by the ESR camt, the V11 lines and IsrPayment; the camt
		/// writes it in groups of five separated by spaces.
		/// </summary>
		private const string Reference = "210000000003139471430009017";

		/// <summary>
		/// One credit entry with charges, a debtor address, a structured reference and an
		/// acceptance time of 24:00.
		/// </summary>
		private static readonly string EsrCamt054 = Document("camt.054.001.04",
			"<BkToCstmrDbtCdtNtfctn><GrpHdr><MsgId>N1</MsgId></GrpHdr><Ntfctn><Id>N1</Id>" +
			"<Ntry><NtryRef>010001628</NtryRef><Amt Ccy=\"CHF\">25.50</Amt><CdtDbtInd>CRDT</CdtDbtInd><RvslInd>false</RvslInd>" +
			"<BookgDt><Dt>2026-03-02</Dt></BookgDt><ValDt><Dt>2026-03-03</Dt></ValDt><NtryDtls><TxDtls>" +
			"<Refs><AcctSvcrRef>SVC1</AcctSvcrRef><Prtry><Tp>01</Tp><Ref>ESR</Ref></Prtry></Refs>" +
			"<Amt Ccy=\"CHF\">25.50</Amt><CdtDbtInd>CRDT</CdtDbtInd>" +
			"<Chrgs><TtlChrgsAndTaxAmt Ccy=\"CHF\">0.35</TtlChrgsAndTaxAmt></Chrgs>" +
			"<RltdPties><Dbtr><Nm>Hans Muster</Nm><PstlAdr><AdrLine>Weg 1</AdrLine><AdrLine>3000 Bern</AdrLine></PstlAdr></Dbtr></RltdPties>" +
			"<RmtInf><Strd><CdtrRefInf><Ref>21 00000 00003 13947 14300 09017</Ref></CdtrRefInf></Strd></RmtInf>" +
			"<RltdDts><AccptncDtTm>2026-03-01T24:00:00</AccptncDtTm></RltdDts></TxDtls></NtryDtls></Ntry>" +
			"</Ntfctn></BkToCstmrDbtCdtNtfctn>");

		// Type 3 records: credit, reversal, then the total record.
		private static readonly string V11 = string.Join("\r\n",
			"002" + "010001628" + Reference + "0000001025" + "1234567890" + "260301" + "260302" + "260303" + "000000000" + "0" + "000000000" + "0045",
			"005" + "010001628" + Reference + "0000000500" + "1234567890" + "260301" + "260302" + "260304" + "000000000" + "0" + "000000000" + "0000",
			"999" + "010001628" + new string('9', 27) + "000000152500".PadRight(61)) + "\r\n";

		/// <summary>
		/// Each file becomes one zip entry under its own name.
		/// </summary>
		private static IFile Zip(params IFile[] files)
		{
			using (var stream = new MemoryStream())
			{
				using (var zip = new ZipOutputStream(stream))
				{
					foreach (var file in files)
					{
						zip.PutNextEntry(new ZipEntry(file.FileName));
						zip.Write(file.Content, 0, file.Content.Length);
					}
				}
				// ToArray still works after the ZipOutputStream has closed the memory stream,
				// since MemoryStream.ToArray is allowed on a closed stream.
				return InterfaceProvider.Provide<IFileFactory>().Create("bvr.zip", stream.ToArray());
			}
		}

		[Fact]
		public void ClassifiesAndParsesEsrFilesOfAnArchive()
		{
			var config = Config();
			// One camt file, one V11 file, one TIFF and one PDF in a single archive.
			var archive = Zip(File("esr.xml", EsrCamt054), File("esr.v11", V11), File("scan-0001.tiff", "II*"), File("readme.pdf", "%PDF"));

			var classification = InterfaceProvider.Provide<IBvrClassifier>().Classify(config, new[] { archive });
			var result = InterfaceProvider.Provide<IBvrParser>().Parse(config, classification);
			var images = InterfaceProvider.Provide<IBvrParser>().ExtractImages(config, classification);

			// The PDF is the only file refused; the TIFF is handled as an image.
			Assert.Equal(new[] { "readme.pdf" }, classification.UnsupportedFiles);
			// The second item of the parse result stays empty for these inputs.
			Assert.Empty(result.Item2);
			// The image is named without its scan- prefix.
			Assert.Equal(new[] { "0001.tiff" }, images.Select(i => i.FileName));
			var bvrs = result.Item1.ToList();
			// The camt entry comes first, then the two V11 records in file order.
			Assert.Equal(3, bvrs.Count);

			var camt = bvrs[0];
			// ESR followed by SVC1: the proprietary Ref joined with the transaction's AcctSvcrRef.
			Assert.Equal("ESRSVC1", camt.Identification);
			Assert.Equal("01", camt.TransactionCode);
			Assert.True(camt.IsCredit);
			Assert.Equal("010001628", camt.ClientBvrNumber);
			// The spaced reference in the camt comes back as the 27 digits without spaces.
			Assert.Equal(Reference, camt.BvrReferenceNumber);
			Assert.Equal(25.50m, camt.Amount);
			// The 0.35 in charges becomes the tax amount.
			Assert.Equal(0.35m, camt.TaxAmount);
			Assert.Equal("Hans Muster", camt.Debtor.Name);
			// BookgDt gives the processing date and ValDt the accounting date.
			Assert.Equal(new DateTime(2026, 3, 2), camt.ProcessingDate);
			Assert.Equal(new DateTime(2026, 3, 3), camt.AccountingDate);
			// A 200-character V11 line is built for the camt entry; the next test parses it back.
			Assert.Equal(200, camt.V11Line.Length);

			var credit = bvrs[1];
			Assert.True(credit.IsCredit);
			Assert.Equal("00", credit.TransactionCode);
			Assert.Equal(Reference, credit.BvrReferenceNumber);
			// The amount 0000001025 is in hundredths, giving 10.25, and the charge 0045 gives
			// 0.45.
			Assert.Equal(10.25m, credit.Amount);
			Assert.Equal(0.45m, credit.TaxAmount);
			// Of the record's three dates 260301, 260302 and 260303, the first is the submission
			// date and the third the accounting date.
			Assert.Equal(new DateTime(2026, 3, 1), credit.SubmissionDate);
			Assert.Equal(new DateTime(2026, 3, 3), credit.AccountingDate);
			// V11 identifications end in the record's zero-based position in the file.
			Assert.EndsWith("-0", credit.Identification);

			var reversal = bvrs[2];
			// The 005 record is read as a reversal, not as a credit, and its amount 0000000500
			// gives 5.00.
			Assert.False(reversal.IsCredit);
			Assert.True(reversal.ReversalIndicator);
			Assert.Equal(5.00m, reversal.Amount);
			Assert.EndsWith("-1", reversal.Identification);
		}

		[Fact]
		public void ReadsBackTheV11LineWrittenForACamtNotification()
		{
			var config = Config();
			var classification = InterfaceProvider.Provide<IBvrClassifier>().Classify(config, new[] { File("esr.xml", EsrCamt054) });
			var camt = Assert.Single(InterfaceProvider.Provide<IBvrParser>().Parse(config, classification).Item1);

			// FromLine gets the identification from the caller together with the line.
			var line = InterfaceProvider.Provide<IV11Parser>().FromLine(config, camt.Identification, camt.V11Line);

			Assert.Equal(camt.Identification, line.Identification);
			Assert.Equal(camt.TransactionCode, line.TransactionCode);
			Assert.Equal(camt.IsCredit, line.IsCredit);
			Assert.Equal(camt.ClientBvrNumber, line.ClientBvrNumber);
			Assert.Equal(camt.BvrReferenceNumber, line.BvrReferenceNumber);
			Assert.Equal(camt.Currency, line.Currency);
			Assert.Equal(camt.Amount, line.Amount);
			Assert.Equal(camt.TaxAmount, line.TaxAmount);
			// The submission date comes from the acceptance time 2026-03-01T24:00:00, which stays
			// on the 1st in the written line.
			Assert.Equal(new DateTime(2026, 3, 1), line.SubmissionDate);
			Assert.Equal(camt.ProcessingDate, line.ProcessingDate);
			Assert.Equal(camt.AccountingDate, line.AccountingDate);
			// The line read back must match the written one character for character.
			Assert.Equal(camt.V11Line, line.V11Line);
		}

		private static IAtomicPayment IsrPayment(string id, decimal amount)
		{
			// The debtor has an IBAN and a BIC, the creditor a postal account number and an
			// address; the reference and the date are the same for every payment built here.
			var debtor = InterfaceProvider.Provide<IPartyFactory>().Create("Muster AG", null,
				InterfaceProvider.Provide<IAccountFactory>().CreateFromIban("CH9300762011623852957"),
				InterfaceProvider.Provide<IFinancialInstitutionFactory>().CreateFromBic("UBSWCHZH80A"));
			var creditor = InterfaceProvider.Provide<IPartyFactory>().Create("Beispiel GmbH",
				InterfaceProvider.Provide<IAddressFactory>().Create("Bahnhofstrasse", "1", "8001", "Zürich", "CH"),
				InterfaceProvider.Provide<IAccountFactory>().CreateFromNumber("01-162-8"), null);
			var payment = InterfaceProvider.Provide<IAtomicPaymentFactory>().Create(id, PaymentTypes.IsrPayment.ToString(), debtor, creditor,
				amount, "CHF", InterfaceProvider.Provide<IRemittanceInformationFactory>().CreateFromReferenceNumber(Reference),
				new DateTime(2026, 3, 2), null, null, null, null, null);
			// The result of AddTypeInformation is returned, not the payment passed into it.
			return InterfaceProvider.Provide<IPaymentTypeFactory>().AddTypeInformation(PaymentTypes.IsrPayment, payment);
		}

		[Fact]
		public void ReadsAPain002AnsweringAGeneratedPain001()
		{
			var config = Config();
			var fileId = Guid.NewGuid();
			// Two payments of 10.25 and 4.75 go into one generated file, with every generation
			// option null.
			var pain001 = InterfaceProvider.Provide<IPaymentGenerator>().Generate(config, fileId,
				new[] { IsrPayment("P1", 10.25m), IsrPayment("P2", 4.75m) },
				InterfaceProvider.Provide<IOrderGenerationOptionsFactory>().Create(null, null, null));
			var definition = Definition(pain001.Definition);
			// Single fails unless the generated definition holds exactly one order.
			var orderId = definition.Orders.Keys.Single();

			// Group and order partly accepted, without reasons of their own; P2 rejected.
			var pain002 = Document("pain.002.001.03",
				"<CstmrPmtStsRpt><GrpHdr><MsgId>R1</MsgId></GrpHdr>" +
				"<OrgnlGrpInfAndSts><OrgnlMsgId>MSG" + fileId.ToString("N") + "</OrgnlMsgId><OrgnlMsgNmId>pain.001</OrgnlMsgNmId><GrpSts>PART</GrpSts></OrgnlGrpInfAndSts>" +
				"<OrgnlPmtInfAndSts><OrgnlPmtInfId>PMT" + orderId + "</OrgnlPmtInfId><PmtInfSts>PART</PmtInfSts>" +
				"<TxInfAndSts><OrgnlEndToEndId>P2</OrgnlEndToEndId><TxSts>RJCT</TxSts>" +
				"<StsRsnInf><Rsn><Cd>AC01</Cd></Rsn><AddtlInf>Account number</AddtlInf><AddtlInf>is wrong</AddtlInf></StsRsnInf>" +
				"<OrgnlTxRef><Amt><InstdAmt Ccy=\"CHF\">4.75</InstdAmt></Amt><ReqdExctnDt>2026-03-02</ReqdExctnDt>" +
				"<Cdtr><Nm>Beispiel GmbH</Nm></Cdtr><CdtrAcct><Id><Othr><Id>010001628</Id></Othr></Id></CdtrAcct></OrgnlTxRef>" +
				"</TxInfAndSts></OrgnlPmtInfAndSts></CstmrPmtStsRpt>");
			// The answer names the original message as MSG plus the file id and the order as PMT
			// plus the order id, which is how the classifier links it to the definition; the ESR
			// camt is added to be refused.
			var files = new[] { File("answer.xml", pain002), File("other.xml", EsrCamt054) };

			var classification = InterfaceProvider.Provide<IStatusReportClassifier>().Classify(config, files, new[] { definition });
			// Sorted by payment id, so P1 comes first whatever order the parser yields.
			var reports = InterfaceProvider.Provide<IStatusReportParser>().Parse(config, classification)
				.OrderBy(r => r.PaymentIdentification).ToList();

			Assert.Equal(new[] { "other.xml" }, classification.UnsupportedFiles);
			Assert.Equal(new[] { "P1", "P2" }, reports.Select(r => r.PaymentIdentification));
			// P1 is not named in the answer and, under a group and order in PART, comes back
			// accepted.
			Assert.Equal(StatusReportTypes.Accepted, reports[0].Type);
			Assert.Equal(StatusReportTypes.Rejected, reports[1].Type);
			// OrderId holds the file id, not the order id.
			Assert.Equal(fileId, reports[1].OrderId);
			var message = Assert.Single(reports[1].Messages);
			Assert.Equal("AC01", message.Code);
			// The two AddtlInf parts are joined with a single space.
			Assert.Equal("Account number is wrong", message.Information);
			// Fields lists the original transaction values as path: value strings.
			Assert.Contains("Amt: 4.75", reports[1].Fields);
			Assert.Contains("Cdtr.Nm: Beispiel GmbH", reports[1].Fields);
		}

		[Fact]
		public void RejectsAWholeOrderWithTheGroupReason()
		{
			var config = Config();
			var fileId = Guid.NewGuid();
			// A hand-built definition with one order holding P1 and P2 under this file id.
			var definition = Definition(InterfaceProvider.Provide<IPaymentFileDefinitionFactory>().Create(fileId.ToString("N"),
				new Dictionary<string, IEnumerable<string>> { { Guid.NewGuid().ToString("N"), new[] { "P1", "P2" } } }));
			// Only a group status of RJCT with a proprietary reason, and no order or transaction
			// part.
			var pain002 = Document("pain.002.001.03",
				"<CstmrPmtStsRpt><OrgnlGrpInfAndSts><OrgnlMsgId>MSG" + fileId.ToString("N") + "</OrgnlMsgId><GrpSts>RJCT</GrpSts>" +
				"<StsRsnInf><Rsn><Prtry>DUPL</Prtry></Rsn></StsRsnInf></OrgnlGrpInfAndSts></CstmrPmtStsRpt>");

			var classification = InterfaceProvider.Provide<IStatusReportClassifier>().Classify(config, new[] { File("answer.xml", pain002) }, new[] { definition });
			var reports = InterfaceProvider.Provide<IStatusReportParser>().Parse(config, classification).ToList();

			// The group's rejection reaches every payment of the order, each carrying the group's
			// DUPL reason.
			Assert.Equal(new[] { "P1", "P2" }, reports.Select(r => r.PaymentIdentification).OrderBy(p => p));
			Assert.All(reports, r => Assert.Equal(StatusReportTypes.Rejected, r.Type));
			Assert.All(reports, r => Assert.Equal("DUPL", Assert.Single(r.Messages).Code));
		}

		[Fact]
		public void ReadsExecutedPaymentsFromCamtNotifications()
		{
			var config = Config();
			var fileId = Guid.NewGuid().ToString("N");
			var orderId = Guid.NewGuid().ToString("N");
			var otherFileId = Guid.NewGuid().ToString("N");
			// Two definitions, so each notification must find its own file by message id.
			var definitions = new[]
			{
				Definition(InterfaceProvider.Provide<IPaymentFileDefinitionFactory>().Create(fileId,
					new Dictionary<string, IEnumerable<string>> { { orderId, new[] { "P1", "P2" } } })),
				Definition(InterfaceProvider.Provide<IPaymentFileDefinitionFactory>().Create(otherFileId,
					new Dictionary<string, IEnumerable<string>> { { Guid.NewGuid().ToString("N"), new[] { "P3" } } }))
			};
			// A collective booking (no end-to-end id) stands for the whole order.
			var camt054v4 = Document("camt.054.001.04",
				"<BkToCstmrDbtCdtNtfctn><Ntfctn><Ntry><NtryDtls><TxDtls><Refs><MsgId>MSG" + fileId + "</MsgId><PmtInfId>PMT" + orderId +
				"</PmtInfId></Refs></TxDtls></NtryDtls></Ntry></Ntfctn></BkToCstmrDbtCdtNtfctn>");
			// This notification names P3 by end-to-end id, with an order id PMTx that no
			// definition holds.
			var camt054v2 = Document("camt.054.001.02",
				"<BkToCstmrDbtCdtNtfctn><Ntfctn><Ntry><NtryDtls><TxDtls><Refs><MsgId>MSG" + otherFileId + "</MsgId><PmtInfId>PMTx</PmtInfId>" +
				"<EndToEndId>P3</EndToEndId></Refs></TxDtls></NtryDtls></Ntry></Ntfctn></BkToCstmrDbtCdtNtfctn>");

			// The V11 file is passed in so the notification classifier can refuse it.
			var classification = InterfaceProvider.Provide<INotificationClassifier>().Classify(config,
				new[] { File("a.xml", camt054v4), File("b.xml", camt054v2), File("c.v11", V11) }, definitions);
			var reports = InterfaceProvider.Provide<INotificationParser>().Parse(config, classification).ToList();

			Assert.Equal(new[] { "c.v11" }, classification.UnsupportedFiles);
			Assert.Equal(2, reports.Count);
			// Reports are matched by their OrderId, which is the file id; the collective booking
			// yields both payments of the order.
			Assert.Equal(new[] { "P1", "P2" }, reports.Single(r => r.OrderId == Guid.Parse(fileId)).ExecutedPayments);
			// P3 is found through its end-to-end id even though PMTx matches no order.
			Assert.Equal(new[] { "P3" }, reports.Single(r => r.OrderId == Guid.Parse(otherFileId)).ExecutedPayments);
		}

		[Fact]
		public void ReadsACamt053Statement()
		{
			var config = Config();
			// One CRDT entry with transaction references, and one DBIT entry booked with a
			// date-time and converted from EUR.
			var camt053 = Document("camt.053.001.04",
				"<BkToCstmrStmt><GrpHdr><MsgId>S1</MsgId></GrpHdr><Stmt><Id>STMT-7</Id><ElctrncSeqNb>7</ElctrncSeqNb>" +
				"<FrToDt><FrDtTm>2026-03-01T00:00:00</FrDtTm><ToDtTm>2026-03-01T24:00:00</ToDtTm></FrToDt>" +
				"<Acct><Id><IBAN>CH9300762011623852957</IBAN></Id><Ownr><Nm>Muster AG</Nm></Ownr><Svcr><FinInstnId><BICFI>POFICHBEXXX</BICFI></FinInstnId></Svcr></Acct>" +
				"<Bal><Tp><CdOrPrtry><Cd>OPBD</Cd></CdOrPrtry></Tp><Amt Ccy=\"CHF\">1000.00</Amt></Bal>" +
				"<Bal><Tp><CdOrPrtry><Cd>CLBD</Cd></CdOrPrtry></Tp><Amt Ccy=\"CHF\">1020.00</Amt></Bal>" +
				"<Ntry><Amt Ccy=\"CHF\">50.00</Amt><CdtDbtInd>CRDT</CdtDbtInd><BookgDt><Dt>2026-03-01</Dt></BookgDt><AcctSvcrRef>E1</AcctSvcrRef><NtryDtls><TxDtls>" +
				"<Refs><AcctSvcrRef>T1</AcctSvcrRef></Refs><Amt Ccy=\"CHF\">50.00</Amt>" +
				"<RltdPties><Dbtr><Nm>Hans Muster</Nm></Dbtr><DbtrAcct><Id><IBAN>CH5604835012345678009</IBAN></Id></DbtrAcct></RltdPties>" +
				"<RmtInf><Ustrd>Rechnung 42</Ustrd></RmtInf></TxDtls></NtryDtls></Ntry>" +
				"<Ntry><Amt Ccy=\"CHF\">30.00</Amt><CdtDbtInd>DBIT</CdtDbtInd><BookgDt><DtTm>2026-03-01T10:30:00</DtTm></BookgDt><AcctSvcrRef>E2</AcctSvcrRef><NtryDtls><TxDtls>" +
				"<Amt Ccy=\"CHF\">30.00</Amt><AmtDtls><TxAmt><Amt Ccy=\"EUR\">31.50</Amt><CcyXchg><XchgRate>0.952</XchgRate></CcyXchg></TxAmt></AmtDtls>" +
				"<RltdPties><Cdtr><Nm>Lieferant SA</Nm></Cdtr></RltdPties>" +
				"<RmtInf><Strd><CdtrRefInf><Tp><CdOrPrtry><Cd>SCOR</Cd></CdOrPrtry></Tp><Ref>RF18539007547034</Ref></CdtrRefInf></Strd></RmtInf>" +
				"</TxDtls></NtryDtls></Ntry></Stmt></BkToCstmrStmt>");

			// The ESR camt.054 goes in so the statement classifier can refuse it; no definitions
			// are needed.
			var classification = InterfaceProvider.Provide<IStatementClassifier>().Classify(config,
				new[] { File("stmt.xml", camt053), File("esr.xml", EsrCamt054) }, new IPaymentFileDefinition[0]);
			var report = Assert.Single(InterfaceProvider.Provide<IStatementParser>().Parse(config, classification));

			Assert.Equal(new[] { "esr.xml" }, classification.UnsupportedFiles);
			Assert.Equal("STMT-7", report.Identification);
			Assert.Equal(7, report.SequenceNo);
			// ToDtTm 24:00 on 2026-03-01 comes back as 23:59:59 that day, not as midnight of the
			// 2nd.
			Assert.Equal(new DateTime(2026, 3, 1, 23, 59, 59), report.ToDate);
			Assert.Equal("Muster AG", report.Owner.Name);
			Assert.Equal("CH9300762011623852957", report.Owner.Account.Iban);
			Assert.Equal("POFICHBEXXX", report.Owner.FinancialInstitution.Bic);
			// The OPBD balance gives the opening amount and CLBD the closing amount.
			Assert.Equal(1000.00m, report.Balance.OpeningAmount);
			Assert.Equal(1020.00m, report.Balance.ClosingAmount);
			Assert.Equal("CHF", report.Balance.Currency);

			var statements = report.Statements.ToList();
			Assert.Equal(2, statements.Count);
			// The first entry takes its transaction's own AcctSvcrRef, T1.
			Assert.Equal("T1", statements[0].TransactionIdentification);
			Assert.True(statements[0].IsCredit);
			Assert.Equal("Hans Muster", statements[0].CounterParty.Name);
			Assert.Equal("CH5604835012345678009", statements[0].CounterParty.Account.Iban);
			Assert.Equal(50.00m, statements[0].Amount.Amount);
			Assert.Equal("Rechnung 42", statements[0].RemittanceInformartion.Communication);

			// The second entry has no transaction reference, so the entry's AcctSvcrRef, E2, is
			// used.
			Assert.Equal("E2", statements[1].TransactionIdentification);
			Assert.False(statements[1].IsCredit);
			// A BookgDt given as DtTm keeps its time of day.
			Assert.Equal(new DateTime(2026, 3, 1, 10, 30, 0), statements[1].BookingDate);
			Assert.Equal("Lieferant SA", statements[1].CounterParty.Name);
			// The original amount, currency and rate come from AmtDtls/TxAmt.
			Assert.Equal(31.50m, statements[1].Amount.OriginalAmount);
			Assert.Equal("EUR", statements[1].Amount.OriginalCurrency);
			Assert.Equal(0.952m, statements[1].Amount.ExchangeRate);
			// The SCOR structured reference ends up as CreditorReference.
			Assert.Equal("RF18539007547034", statements[1].RemittanceInformartion.CreditorReference);
		}
	}
}

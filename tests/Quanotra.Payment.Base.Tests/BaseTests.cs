/*
 * Tests the engine's base, storage and model layers through InterfaceProvider. The tests cover
 * user config parsing, symmetric string encryption, unpacking zip and tar.gz archives, the store's
 * cycle of commit, cancel and reopen, and the JSON round trip of a payment and a statement report
 * through that store. The static constructor registers each layer's implementations before any
 * test asks for one, and each store test works in a fresh temp folder from TempDir.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Crypto;
using Quanotra.Payment.Base.Exceptions;
using Quanotra.Payment.Base.Implementation;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Base.Utils.Unarchive;
using Quanotra.Payment.Model.Implementation;
using Quanotra.Payment.Model.Payment.Factories;
using Quanotra.Payment.Model.Statement.Factories;
using Quanotra.Payment.Storage.Implementation;
using Quanotra.Payment.Storage.Store;
using Xunit;

namespace Quanotra.Payment.Base.Tests
{
	public class BaseTests
	{
		/// <summary>
		/// Runs once before the first test, registering the implementations that every later
		/// Provide call resolves.
		/// </summary>
		static BaseTests()
		{
			BaseInterfaceInitializer.Initialize();
			StorageInterfaceInitializer.Initialize();
			ModelInterfaceInitializer.Initialize();
		}

		static IUserConfig Config(string dataPath)
		{
			// JsonConvert.ToString quotes and escapes the path, so backslashes in a Windows temp
			// path still give valid JSON.
			return InterfaceProvider.Provide<IUserConfigFactory>().CreateFromJson(
				"{\"Language\":\"En\",\"Issuer\":\"shop_01\",\"DataPath\":" + Newtonsoft.Json.JsonConvert.ToString(dataPath) + "}");
		}

		static string TempDir()
		{
			var dir = Path.Combine(Path.GetTempPath(), "qbase-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		[Fact]
		public void UserConfigChecksLanguageAndIssuer()
		{
			var factory = InterfaceProvider.Provide<IUserConfigFactory>();
			// Hyphen and underscore are allowed in Issuer, and Url survives an export followed by
			// a reimport.
			var config = factory.CreateFromJson("{\"Language\":\"De\",\"Issuer\":\"a-b_1\",\"Url\":\"http://127.0.0.1:9/cb\"}");
			Assert.Equal("a-b_1", config.Issuer);
			Assert.Equal("http://127.0.0.1:9/cb", factory.CreateFromJson(factory.ExportToJson(config)).Url);

			// Language is checked case-sensitively: En, De and Fr pass, but en throws.
			var badLanguage = Assert.Throws<AppConfigException>(() => factory.CreateFromJson("{\"Language\":\"en\",\"Issuer\":\"a\"}"));
			Assert.EndsWith("UnsupportedLanguage", badLanguage.PaymentErrorCode);
			// A space in Issuer is refused.
			var badIssuer = Assert.Throws<AppConfigException>(() => factory.CreateFromJson("{\"Language\":\"Fr\",\"Issuer\":\"a b\"}"));
			Assert.EndsWith("InvalidIssuer", badIssuer.PaymentErrorCode);
		}

		[Fact]
		public void EncryptionRoundTripNeedsTheKey()
		{
			var encryption = InterfaceProvider.Provide<ISymmetricEncryption>();
			var secret = encryption.EncryptString("pass wört", "12345678user");
			// Encrypting the same text twice with the same key gives two different outputs, so
			// ciphertexts cannot be compared to find equal passwords.
			Assert.NotEqual(secret, encryption.EncryptString("pass wört", "12345678user"));
			Assert.Equal("pass wört", encryption.DecryptString(secret, "12345678user"));
			// The test passes whether the wrong key makes DecryptString throw or return other
			// text, because a failing Assert.Equal also throws.
			Assert.ThrowsAny<Exception>(() => Assert.Equal("pass wört", encryption.DecryptString(secret, "other")));
		}

		[Fact]
		public void ZipAndTarGzArchivesAreUnpacked()
		{
			var zip = new MemoryStream();
			// IsStreamOwner false leaves zip open when the writer is disposed; the disposal writes
			// the archive's closing directory.
			using (var zs = new ZipOutputStream(zip) { IsStreamOwner = false })
			{
				zs.PutNextEntry(new ZipEntry("a.xml"));
				zs.Write(Encoding.UTF8.GetBytes("<a/>"), 0, 4);
				zs.PutNextEntry(new ZipEntry("b.tiff"));
				zs.Write(new byte[] { 1, 2 }, 0, 2);
			}
			var tgz = new MemoryStream();
			using (var tar = new TarOutputStream(new GZipOutputStream(tgz) { IsStreamOwner = false }, Encoding.UTF8))
			{
				var entry = TarEntry.CreateTarEntry("dir/c.xml");
				// The tar header records the size, so Size is set to the 4 bytes written before
				// PutNextEntry.
				entry.Size = 4;
				tar.PutNextEntry(entry);
				tar.Write(Encoding.UTF8.GetBytes("<c/>"), 0, 4);
				// CloseEntry pads the entry to a full tar block before the stream is disposed.
				tar.CloseEntry();
			}

			var files = InterfaceProvider.Provide<IFileFactory>();
			var unarchivers = InterfaceProvider.Provide<IUnarchiverFactory>();
			var zipFile = files.Create("in.zip", zip.ToArray());
			// Extract with "xml" keeps a.xml and skips b.tiff, while Unarchive returns both
			// entries.
			Assert.Equal(new[] { "a.xml" }, unarchivers.Create(zipFile).Extract(zipFile, "xml").Select(f => Path.GetFileName(f.FileName)));
			Assert.Equal(2, unarchivers.Create(zipFile).Unarchive(zipFile).Count());

			// The trailing .old does not stop the tar.gz from being read: the single entry
			// dir/c.xml comes back.
			var tgzFile = files.Create("in.tar.gz.old", tgz.ToArray());
			var content = unarchivers.Create(tgzFile).Unarchive(tgzFile).Single();
			Assert.Equal("<c/>", Encoding.UTF8.GetString(content.Content));
			// An empty file named in.Zip is not taken for an archive.
			Assert.False(unarchivers.IsArchive(files.Create("in.Zip", new byte[0])));
		}

		[Fact]
		public void GitStoreCommitsCancelsAndReopens()
		{
			var config = Config(TempDir());
			var stores = InterfaceProvider.Provide<IStoreFactory>();
			using (var store = stores.Create(config))
			{
				store.WriteFile(config, "Payments/Pending/p1", Encoding.UTF8.GetBytes("one"));
				// ApplyChanges returns a task, and Wait lets the commit finish before the next
				// write.
				store.ApplyChanges(config, "first").Wait();
				store.WriteFile(config, "Payments/Pending/p2", Encoding.UTF8.GetBytes("two"));
				Assert.True(store.FileDoesExist(config, "Payments/Pending/p2"));
				// CancelChanges drops p2, which was written after the last ApplyChanges.
				store.CancelChanges(config);
				Assert.False(store.FileDoesExist(config, "Payments/Pending/p2"));
				store.MoveFile(config, "Payments/Pending/p1", "Payments/Orders/o1/p1");
				store.ApplyChanges(config, "move").Wait();
			}
			// A second store on the same DataPath sees the applied changes: p1 under its new path
			// and no Payments/Pending folder.
			using (var store = stores.Create(config))
			{
				Assert.Equal(new[] { "p1" }, store.GetAllFilesNames(config, "Payments/Orders/o1"));
				Assert.Equal("one", Encoding.UTF8.GetString(store.GetFileContent(config, "Payments/Orders/o1/p1").Content));
				Assert.False(store.FolderDoesExist(config, "Payments/Pending"));
			}
		}

		[Fact]
		public void PaymentAndStatementReadBackFromTheStore()
		{
			var config = Config(TempDir());
			var payments = InterfaceProvider.Provide<IAtomicPaymentFactory>();
			var parties = InterfaceProvider.Provide<IPartyFactory>();
			var accounts = InterfaceProvider.Provide<IAccountFactory>();
			var remittance = InterfaceProvider.Provide<IRemittanceInformationFactory>();
			var creditor = parties.Create("Muster AG", InterfaceProvider.Provide<IAddressFactory>().CreateUnstructured("Bahnhofstrasse 1, 8000 Zürich"), accounts.CreateFromIban("CH9300762011623852957"), null);
			// Only the fields read back below are filled; the rest are null.
			var payment = payments.Create("p1", "DomesticPayment", null, creditor, 12.5m, "CHF", remittance.CreateFromCommunication("Invoice 7"), new DateTime(2026, 12, 14), null, null, null, "TRF", null);

			var statements = InterfaceProvider.Provide<IStatementReportFactory>();
			var statement = InterfaceProvider.Provide<IStatementFactory>().Create("tx1", true, new DateTime(2026, 12, 1), creditor,
				InterfaceProvider.Provide<IAmountInfoFactory>().Create(100m, "CHF", null, null, null), remittance.CreateFromCommunication("Thanks"));
			var report = statements.Create("st1", 3, creditor, new DateTime(2026, 12, 1), new DateTime(2026, 12, 2),
				InterfaceProvider.Provide<IBalanceFactory>().Create(1m, 101m, "CHF"), new[] { statement });

			using (var store = InterfaceProvider.Provide<IStoreFactory>().Create(config))
			{
				// Both objects are stored as UTF-8 JSON from their factories' ExportToJson.
				store.WriteFile(config, "Payments/Pending/p1", Encoding.UTF8.GetBytes(payments.ExportToJson(payment)));
				store.WriteFile(config, "StatementReports/st1", Encoding.UTF8.GetBytes(statements.ExportToJson(report)));
				store.ApplyChanges(config, "add").Wait();
			}
			using (var store = InterfaceProvider.Provide<IStoreFactory>().Create(config))
			{
				// Reading back through a fresh store shows the data was committed, not merely held
				// by the first store object.
				var readPayment = payments.CreateFromJson(Encoding.UTF8.GetString(store.GetFileContent(config, "Payments/Pending/p1").Content));
				Assert.Equal(12.5m, readPayment.Amount);
				Assert.Equal("CH9300762011623852957", readPayment.Creditor.Account.Iban);
				Assert.Equal("Invoice 7", readPayment.RemittanceInformation.Communication);

				var readReport = statements.CreateFromJson(Encoding.UTF8.GetString(store.GetFileContent(config, "StatementReports/st1").Content));
				var readStatement = readReport.Statements.Single();
				Assert.Equal("Thanks", readStatement.RemittanceInformartion.Communication);
				Assert.Equal("CH9300762011623852957", readStatement.CounterParty.Account.Iban);
				Assert.Equal(101m, readReport.Balance.ClosingAmount);
			}
		}
	}
}

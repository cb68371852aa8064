/*
 * Runs the PostFinance login, download, acknowledge, upload and logout paths end to end against a
 * local PostFinanceServer that each test starts in its own constructor. Every test instance gets a
 * fresh temporary folder that the user config and the server both use, so files seeded for the
 * server and files it writes stay apart between tests. Sessions and challenges are serialized to
 * JSON and rebuilt through their factories before reuse, mirroring a client that hands them back.
 * The interface initializers must run before any InterfaceProvider.Provide call, which the static
 * constructor guarantees.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PostFinanceStub;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Implementation;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Storage.Implementation;
using Quanotra.Payment.Transmission;
using Quanotra.Payment.Transmission.Exceptions;
using Quanotra.Payment.Transmission.Implementation;
using Quanotra.Payment.Transmission.Login;
using Quanotra.Payment.Transmission.PostFinance;
using Xunit;

namespace Quanotra.Payment.Transmission.Tests
{
	/// <summary>
	/// The PostFinance jobs through the registered interfaces, against the stand-in that each test
	/// starts on the port of the PostFinanceUrl setting in App.config.
	/// </summary>
	public sealed class PostFinanceTransmissionTests : IDisposable
	{
		/// <summary>
		/// A new GUID per instance keeps concurrent or leftover test runs from sharing server
		/// files.
		/// </summary>
		private readonly string DataFolder = Path.Combine(Path.GetTempPath(), "pf-tests-" + Guid.NewGuid().ToString("N"));
		private readonly PostFinanceServer Server;
		private readonly IUserConfig Config;
		/// <summary>
		/// Bounds each test's network calls to 60 seconds from the moment the instance is built.
		/// </summary>
		private readonly CancellationToken Token = new CancellationTokenSource(TimeSpan.FromSeconds(60)).Token;

		/// <summary>
		/// Runs once before the first instance, so every Provide call in constructors and tests
		/// finds its registration.
		/// </summary>
		static PostFinanceTransmissionTests()
		{
			BaseInterfaceInitializer.Initialize();
			StorageInterfaceInitializer.Initialize();
			TransmissionInterfaceInitializer.Initialize();
		}

		public PostFinanceTransmissionTests()
		{
			// Created first because both the config and the server are given this folder as their
			// data path.
			Directory.CreateDirectory(this.DataFolder);
			this.Config = InterfaceProvider.Provide<IUserConfigFactory>().Create("En", "TransmissionTests", dataPath: this.DataFolder);
			this.Server = new PostFinanceServer(new Uri(ConfigurationManager.AppSettings["PostFinanceUrl"]).Port, this.DataFolder);
			// Keeps mobile approval short so the first mobile login in a test completes within one
			// second.
			this.Server.MobileApprovalDelay = TimeSpan.FromSeconds(1);
			this.Server.Start();
		}

		public void Dispose()
		{
			// The server is stopped before its folder is deleted, so it no longer holds files
			// inside it.
			this.Server.Dispose();
			Directory.Delete(this.DataFolder, true);
		}

		[Fact]
		public async Task PasscodeLoginAcceptsOnlyTheRightPasscode()
		{
			var signer = InterfaceProvider.Provide<IPostFinanceSigner>();
			var credentials = InterfaceProvider.Provide<ILoginCredentialsFactory>().CreatePostFinanceCredentials("12345678", "user", "secret");
			var challenge = await signer.LoginPhase1(this.Config, credentials, this.Token);

			// The client echoes the challenge back as JSON.
			challenge = InterfaceProvider.Provide<IPostFinanceLoginChallengeFactory>().CreateFromJson(JsonConvert.SerializeObject(challenge));
			Assert.Matches("^[0-9]{8}$", challenge.Challenge);

			// The accepted passcode is the challenge reversed, so a challenge of 12345678 needs
			// 87654321.
			await Assert.ThrowsAsync<LoginException>(() => signer.LoginPhase2(this.Config, challenge, "00000000", this.Token));
			var session = await signer.LoginPhase2(this.Config, challenge, new string(challenge.Challenge.Reverse().ToArray()), this.Token);
			Assert.NotNull(session);

			// An empty eFinance number is refused in phase 1, before any passcode is asked for.
			var missingNumber = InterfaceProvider.Provide<ILoginCredentialsFactory>().CreatePostFinanceCredentials("", "user", "secret");
			var error = await Assert.ThrowsAsync<CredentialsException>(() => signer.LoginPhase1(this.Config, missingNumber, this.Token));
			Assert.Equal("TransmissionCredentialsMissingEFinanceNumber", error.PaymentErrorCode);
		}

		[Fact]
		public async Task MobileLoginGivesASessionOnceApprovedAndNullWhenNot()
		{
			var signer = InterfaceProvider.Provide<IPostFinanceSigner>();
			var credentials = InterfaceProvider.Provide<ILoginCredentialsFactory>().CreatePostFinanceCredentials("12345678", "user", "secret");

			var mobileSession = await signer.MobileLoginPhase1(this.Config, credentials, this.Token);
			mobileSession = InterfaceProvider.Provide<IPostFinanceMobileSessionFactory>().CreateFromJson(JsonConvert.SerializeObject(mobileSession));
			Assert.NotNull(await signer.MobileLoginPhase2(this.Config, mobileSession, this.Token));

			// Approval now comes after 30 seconds while the server holds a waiting request for
			// only 200 ms, so phase 2 gets no approval and returns null instead of a session.
			this.Server.MobileApprovalDelay = TimeSpan.FromSeconds(30);
			this.Server.MobileHoldLimit = TimeSpan.FromMilliseconds(200);
			mobileSession = await signer.MobileLoginPhase1(this.Config, credentials, this.Token);
			Assert.Null(await signer.MobileLoginPhase2(this.Config, mobileSession, this.Token));
		}

		[Fact]
		public async Task DownloadedStatusReportIsArchivedOnceAcknowledged()
		{
			// The folder name passed as type decides which download lists a file: StatusReport
			// feeds status reports and Notification feeds notifications.
			this.WriteServerFile("StatusReport", "pain002.xml", "<Document>status</Document>");
			this.WriteServerFile("Notification", "camt054.xml", "<Document>notification</Document>");
			var transmitter = InterfaceProvider.Provide<ITransmitter>();
			var session = await this.Login();

			var packets = await transmitter.DownloadStatusReports(this.Config, session).ToList();
			var packet = Assert.Single(packets);
			Assert.Equal("pain002.xml", packet.File.FileName);
			Assert.Equal("<Document>status</Document>", Encoding.UTF8.GetString(packet.File.Content));
			// With one packet in the download, that packet is also the last, so progression
			// reaches 1.0.
			Assert.Equal(1.0, packet.Progression);
			Assert.Equal("camt054.xml", Assert.Single(await transmitter.DownloadNotifications(this.Config, session).ToList()).File.FileName);

			await transmitter.AckFile(this.Config, session, packet.File.FileName, packet.FileId, this.Token);
			// Once acknowledged, the report drops out of the default download; passing true brings
			// it back.
			Assert.Empty(await transmitter.DownloadStatusReports(this.Config, session).ToList());
			Assert.Equal("pain002.xml", Assert.Single(await transmitter.DownloadStatusReports(this.Config, session, true).ToList()).File.FileName);
		}

		[Fact]
		public async Task UploadKeepsAPain001AndRefusesAnythingElse()
		{
			var transmitter = InterfaceProvider.Provide<ITransmitter>();
			var files = InterfaceProvider.Provide<IFileFactory>();
			var session = await this.Login();
			// The non-ASCII MsgId checks that the upload keeps UTF-8 text unchanged on its way to
			// the server.
			var pain001 = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Document xmlns=\"urn:iso:std:iso:20022:tech:xsd:pain.001.001.03\"><CstmrCdtTrfInitn><GrpHdr><MsgId>Zürich-1</MsgId></GrpHdr></CstmrCdtTrfInitn></Document>";

			Assert.True(await transmitter.UploadPaymentFile(this.Config, session, "Order Zürich", files.Create("order.xml", Encoding.UTF8.GetBytes(pain001)), this.Token));
			// The server stores an accepted upload under uploads with the file name given to the
			// factory.
			Assert.Equal(pain001, File.ReadAllText(Path.Combine(this.DataFolder, "uploads", "order.xml")));

			// Content that is not a pain.001 document is refused with this error code and leaves
			// no file behind.
			var error = await Assert.ThrowsAsync<TransmissionException>(() => transmitter.UploadPaymentFile(this.Config, session, "Other", files.Create("other.txt", Encoding.UTF8.GetBytes("not a payment")), this.Token));
			Assert.Equal("TransmissionTransmissionProcessingError", error.PaymentErrorCode);
			Assert.False(File.Exists(Path.Combine(this.DataFolder, "uploads", "other.txt")));
		}

		[Fact]
		public async Task CallsOnAnEndedSessionReportItExpired()
		{
			var transmitter = InterfaceProvider.Provide<ITransmitter>();
			var session = await this.Login();

			Assert.True(await transmitter.Logout(this.Config, session, this.Token));
			// The lambda awaits the observable's list, so the expiry surfaces while the download
			// runs, not when it is merely built.
			await Assert.ThrowsAsync<SessionExpiredException>(async () => await transmitter.DownloadStatements(this.Config, session).ToList());
			// A second logout on the ended session is refused in the same way.
			await Assert.ThrowsAsync<SessionExpiredException>(() => transmitter.Logout(this.Config, session, this.Token));
		}

		/// <summary>
		/// Logs in by passcode and rebuilds the session from JSON, as the client sends it back.
		/// </summary>
		private async Task<ILoginSession> Login()
		{
			var signer = InterfaceProvider.Provide<IPostFinanceSigner>();
			var credentials = InterfaceProvider.Provide<ILoginCredentialsFactory>().CreatePostFinanceCredentials("12345678", "user", "secret");
			var challenge = await signer.LoginPhase1(this.Config, credentials, this.Token);
			var session = await signer.LoginPhase2(this.Config, challenge, new string(challenge.Challenge.Reverse().ToArray()), this.Token);
			return InterfaceProvider.Provide<ILoginSessionFactory>().CreateFromJson(JsonConvert.SerializeObject(session));
		}

		/// <summary>
		/// Seeds a file where the server looks for downloads of the given type, creating the type
		/// folder if needed.
		/// </summary>
		private void WriteServerFile(string type, string name, string content)
		{
			Directory.CreateDirectory(Path.Combine(this.DataFolder, type));
			File.WriteAllText(Path.Combine(this.DataFolder, type, name), content);
		}
	}
}

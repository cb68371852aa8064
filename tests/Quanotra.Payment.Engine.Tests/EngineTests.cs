/*
 * Tests the payment engines in-process against a real store in a fresh temporary folder for each
 * test. The static constructor registers implementations once, so every InterfaceProvider.Provide
 * call can resolve. Each test lazily opens an engine provider through Get, which also runs the
 * store migration. Changes stay uncommitted until Commit applies them. Reopening with Open
 * disposes the current provider and builds a new one that reads only what the store kept. Dispose
 * releases the provider and then deletes the folder.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Implementation;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Business.Implementation;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Account;
using Quanotra.Payment.Engine.Bvr;
using Quanotra.Payment.Engine.Exceptions;
using Quanotra.Payment.Engine.Implementation;
using Quanotra.Payment.Engine.Payment;
using Quanotra.Payment.Engine.Statement;
using Quanotra.Payment.Engine.Tff;
using Quanotra.Payment.Model.Account;
using Quanotra.Payment.Model.Account.Factories;
using Quanotra.Payment.Model.Bvr;
using Quanotra.Payment.Model.Implementation;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Payment.Factories;
using Quanotra.Payment.Model.Statement;
using Quanotra.Payment.Model.Statement.Factories;
using Quanotra.Payment.Storage.Implementation;
using Quanotra.Payment.Storage.Store;
using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using Xunit;

namespace Quanotra.Payment.Engine.Tests
{
    /// <summary>
    /// Runs the engines through EngineProviderFactory as the shell registers it, one store per test.
    /// </summary>
    public class EngineTests : IDisposable
    {
        /// <summary>
        /// Debtor IBAN shared by the orders and payments in these tests. An order only takes
        /// payments whose debtor account uses this same IBAN.
        /// </summary>
        const string Iban = "CH9300762011623852957";

        /// <summary>
        /// Unique folder for each instance; xUnit builds a new instance for every test, so no two
        /// tests share a store.
        /// </summary>
        readonly string DataPath = Path.Combine(Path.GetTempPath(), "engine-tests-" + Guid.NewGuid().ToString("N"));
        readonly IUserConfig Config;
        /// <summary>
        /// Created lazily by Get or replaced by Open, and disposed in Dispose. A test that opens a
        /// store directly sets it to null first, so Dispose does not dispose it twice.
        /// </summary>
        IEngineProvider Provider;

        /// <summary>
        /// Runs once, before the first instance is built. Without these registrations, every
        /// Provide call below would have nothing to return.
        /// </summary>
        static EngineTests()
        {
            // Same order as AppInitializer (Transmission and Api are not needed here).
            BaseInterfaceInitializer.Initialize();
            StorageInterfaceInitializer.Initialize();
            ModelInterfaceInitializer.Initialize();
            BusinessInterfaceInitializer.Initialize();
            EngineInterfaceInitializer.Initialize();
        }

        public EngineTests()
        {
            // Every engine call receives this config; its dataPath points the store at the
            // per-test folder.
            this.Config = InterfaceProvider.Provide<IUserConfigFactory>().Create(Languages.French, "test", dataPath: this.DataPath);
        }

        /// <summary>
        /// Runs after each test.
        /// </summary>
        public void Dispose()
        {
            this.Provider?.Dispose();
            // Cleanup failures are swallowed, so a file still locked in the folder cannot turn a
            // passing test into a failure.
            try { Directory.Delete(this.DataPath, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        /// <summary>
        /// Builds a provider for the folder's current contents and waits for migration to finish
        /// before returning. Tests call it again to check what survived in the store rather than in
        /// memory.
        /// </summary>
        IEngineProvider Open()
        {
            // Releases the previous provider before a second one is built over the same folder.
            this.Provider?.Dispose();
            this.Provider = InterfaceProvider.Provide<IEngineProviderFactory>().Create(this.Config);
            // ToList().Wait() blocks until the migration sequence completes, and rethrows its
            // error if it fails.
            this.Provider.Get<IMigrationEngine>().TryMigrate(this.Config).ToList().Wait();
            return this.Provider;
        }

        /// <summary>
        /// Opens the provider on first use, so a test that never touches an engine creates no
        /// store.
        /// </summary>
        T Get<T>() => (this.Provider ?? this.Open()).Get<T>();

        /// <summary>
        /// Persists everything changed since the last commit under the given message, and blocks
        /// until that is done.
        /// </summary>
        void Commit(string message) => this.Get<ICommitEngine>().ApplyChanges(this.Config, message).Wait();

        /// <summary>
        /// Builds a 10 CHF payment whose debtor account comes from the given IBAN; every other
        /// optional part is null.
        /// </summary>
        IAtomicPayment Payment(string id, string debtorIban)
        {
            var account = InterfaceProvider.Provide<IAccountFactory>().CreateFromIban(debtorIban);
            var debtor = InterfaceProvider.Provide<IPartyFactory>().Create("Debtor", null, account, null);
            return InterfaceProvider.Provide<IAtomicPaymentFactory>().Create(id, null, debtor, null, 10M, "CHF", null, null, null, null, null, null, null);
        }

        /// <summary>
        /// Creates one payment per id on the shared IBAN and puts them all into a new order, then
        /// commits it. The returned order id is already in the committed state, with its payments
        /// released.
        /// </summary>
        Guid CommittedOrderWithPayments(params string[] ids)
        {
            var payments = this.Get<IPaymentEngine>();
            var orderId = Guid.NewGuid();
            foreach (var id in ids)
            {
                // CreatePayment returns false for an id that is already taken, so a repeated id
                // fails here.
                Assert.True(payments.CreatePayment(this.Config, id, this.Payment(id, Iban)));
            }
            payments.CreateOrder(this.Config, orderId, Iban, "Salaries", null, false, null, null);
            // All ids must be accepted, and they come back in the order they were given.
            Assert.Equal(ids, payments.AddPayments(this.Config, orderId, ids));
            payments.CommitOrder(this.Config, orderId);
            return orderId;
        }

        [Fact]
        public void PaymentsGoIntoAnOrderAndThroughTheirStatuses()
        {
            var payments = this.Get<IPaymentEngine>();
            // This payment's debtor IBAN differs from the order's, so the order refuses it.
            Assert.True(payments.CreatePayment(this.Config, "other", this.Payment("other", "CH5604835012345678009")));
            var orderId = Guid.NewGuid();
            payments.CreateOrder(this.Config, orderId, Iban, "Salaries", null, false, null, null);
            foreach (var id in new[] { "p1", "p2", "p3" })
            {
                payments.CreatePayment(this.Config, id, this.Payment(id, Iban));
            }

            // A payment whose debtor IBAN is not the order's stays pending; a committed order takes no more payments.
            Assert.Equal(new[] { "p1", "p2", "p3" }, payments.AddPayments(this.Config, orderId, "p1", "p2", "p3", "other"));
            // After the commit, the order's payments are released, and the order no longer accepts
            // new ones.
            payments.CommitOrder(this.Config, orderId);
            Assert.Throws<EngineOperationException>(() => payments.AddPayments(this.Config, orderId, "other"));
            // Only "other" is still pending, because p1 to p3 moved into the order.
            Assert.Equal(1, payments.GetPendingPaymentsCount(this.Config));
            // An id already used by a payment inside an order cannot be reused for a new pending
            // payment.
            Assert.False(payments.CreatePayment(this.Config, "p1", this.Payment("p1", Iban)));

            // Each status setter returns only the ids the order holds. Here "missing" is dropped,
            // leaving p1 and p2.
            Assert.Equal(new[] { "p1", "p2" }, payments.SetPaymentsAccepted(this.Config, orderId, "p1", "p2", "missing"));
            Assert.Equal(new[] { "p2" }, payments.SetPaymentsRejected(this.Config, orderId, "p2"));
            // p3 never went through the accepted step, yet it is marked executed.
            Assert.Equal(new[] { "p1", "p3" }, payments.SetPaymentsExecuted(this.Config, orderId, "p1", "p3"));

            // No payment is left released; the three are now split into one rejected and two
            // executed.
            Assert.Equal(0, payments.GetPaymentsFromOrderCount(this.Config, orderId, PaymentStatuses.Released));
            Assert.Equal(1, payments.GetPaymentsFromOrderCount(this.Config, orderId, PaymentStatuses.Rejected));
            // OrderBy makes the check independent of the order the store lists payments in.
            Assert.Equal(new[] { "p1", "p3" }, payments.GetPaymentsFromOrder(this.Config, orderId, PaymentStatuses.Executed).Select(p => p.Identification).ToList().Wait().OrderBy(id => id));
            Assert.Equal(TransmissionStates.Automatically, payments.GetOrderInfo(this.Config, orderId).TransmissionState);
            // Trying to move an automatically transmitted order back to untransmitted is refused
            // with a coded error.
            var error = Assert.Throws<EngineOperationException>(() => payments.SetOrderTransmissionState(this.Config, orderId, TransmissionStates.Untransmitted));
            Assert.EndsWith("BadOrderTransmissionState", error.PaymentErrorCode);
        }

        [Fact]
        public void ChangesAreKeptOnCommitAndDroppedOnCancel()
        {
            var payments = this.Get<IPaymentEngine>();
            payments.CreatePayment(this.Config, "kept", this.Payment("kept", Iban));
            this.Commit("kept");
            payments.CreatePayment(this.Config, "dropped", this.Payment("dropped", Iban));
            // Discards "dropped", which was created after the last commit.
            this.Get<ICommitEngine>().CancelChanges(this.Config);

            // A new provider reads the store alone, so the checks show what was actually
            // persisted.
            payments = this.Open().Get<IPaymentEngine>();
            Assert.True(payments.PendingPaymentExists(this.Config, "kept"));
            Assert.False(payments.PendingPaymentExists(this.Config, "dropped"));
        }

        [Fact]
        public void OrderIsArchivedAndUnarchived()
        {
            var payments = this.Get<IPaymentEngine>();
            var archive = this.Get<IArchiveEngine>();
            // The order holds a1, and a1 is marked executed before archiving.
            var orderId = this.CommittedOrderWithPayments("a1");
            payments.SetPaymentsExecuted(this.Config, orderId, "a1");

            // Archiving takes two steps: the payments engine marks the order, and the archive
            // engine moves it. Only after the commit does the order leave the payments engine.
            payments.ArchiveOrder(this.Config, orderId);
            archive.MoveOrderToArchive(this.Config, orderId);
            this.Commit("archive");
            Assert.False(payments.OrderExists(this.Config, orderId));
            // The arguments 0 and 10 are a paging window; only the one archived order is listed.
            Assert.Equal(new[] { orderId }, archive.GetOrdersIds(this.Config, 0, 10));
            Assert.Equal(1, archive.GetPaymentsFromOrderCount(this.Config, orderId, PaymentStatuses.Executed));

            // An archived payment id taken again by a pending payment blocks the unarchiving.
            payments.CreatePayment(this.Config, "a1", this.Payment("a1", Iban));
            // Unarchiving is refused while a pending payment uses a payment id that is inside the
            // archived order.
            Assert.Throws<EngineOperationException>(() => archive.UnarchiveOrder(this.Config, orderId));
            // Deleting the pending a1 removes the clash, so the next unarchive succeeds.
            payments.DeletePayments(this.Config, "a1");

            archive.UnarchiveOrder(this.Config, orderId);
            Assert.True(payments.OrderExists(this.Config, orderId));
            Assert.False(archive.OrderExists(this.Config, orderId));
            Assert.Empty(archive.GetOrdersIds(this.Config, 0, 10));
        }

        [Fact]
        public void RawFileKeepsItsName()
        {
            var orderId = this.CommittedOrderWithPayments("r1");
            var rawFiles = this.Get<IRawPaymentFileEngine>();
            // The "N" format gives the order id as 32 hex digits without hyphens.
            var name = orderId.ToString("N") + ".pain.001.xml";
            // The leading false is passed identically to both the add and the get call.
            rawFiles.AddRawFile(this.Config, false, orderId, InterfaceProvider.Provide<IFileFactory>().Create(name, "<xml/>".ToUTF8Bytes()));

            // The file is read back under the same flag and order id, and must keep its given name
            // and content.
            var file = rawFiles.GetRawFile(this.Config, false, orderId);
            Assert.Equal(name, file.FileName);
            Assert.Equal("<xml/>", file.Content.ToUTF8String());
        }

        [Fact]
        public void TemporaryFilesAreAddedListedAndCleared()
        {
            var tff = this.Get<ITemporaryFilesFolder>();
            var files = InterfaceProvider.Provide<IFileFactory>();
            // Two one-byte files; the byte each holds is used to tell them apart on read.
            tff.AddFiles(this.Config, files.Create("a.xml", new byte[] { 1 }), files.Create("b.xml", new byte[] { 2 }));

            Assert.Equal(2, tff.GetFilesCount(this.Config));
            // Sorted because the folder's listing order is not part of the check.
            Assert.Equal(new[] { "a.xml", "b.xml" }, tff.GetAllFiles(this.Config).Select(f => f.FileName).ToList().Wait().OrderBy(n => n));
            Assert.Equal(new byte[] { 2 }, tff.GetFile(this.Config, "b.xml").Content);

            tff.DeleteAllFiles(this.Config);
            Assert.Equal(0, tff.GetFilesCount(this.Config));
        }

        [Fact]
        public void AccountsAreAddedChangedAndRemovedWithEncryptedCredentials()
        {
            var accounts = this.Get<IAccountInfoEngine>();
            var factory = InterfaceProvider.Provide<IAccountInfoFactory>();
            // Credentials whose password must not appear in plain text in the stored account file.
            var credentials = InterfaceProvider.Provide<IPostFinanceCredentialsFactory>().Create("123456", "user", "secret-pw");
            var account = factory.Create(Iban, "Main", null, TransmissionModes.PostFinanceEFinance, null, null, null, credentials);

            // Adding returns the IBANs actually added; adding the same account a second time
            // returns none.
            Assert.Equal(new[] { Iban }, accounts.AddAccountsInfos(this.Config, account));
            Assert.Empty(accounts.AddAccountsInfos(this.Config, account));
            this.Commit("account");
            // Opens the store directly, without the engine, to read the raw committed file of the
            // account.
            using (var store = InterfaceProvider.Provide<IStoreFactory>().Create(this.Config))
            {
                var stored = store.GetFileContent(this.Config, Path.Combine("Accounts", Iban)).Content.ToUTF8String();
                // The password is absent from the stored text, yet the engine returns it below, so
                // it is written in another form and decoded on read.
                Assert.DoesNotContain("secret-pw", stored);
            }
            Assert.Equal("secret-pw", accounts.GetAccountInfo(this.Config, Iban).PostFinanceCredentials.Password);

            // Modifying an IBAN that has no account is refused.
            Assert.Throws<EngineOperationException>(() => accounts.ModifyAccountInfo(this.Config, "CH5604835012345678009", account));
            var newCredentials = InterfaceProvider.Provide<IPostFinanceCredentialsFactory>().Create("123456", "user", "new-pw");
            // The replacement changes both the title and the password; both changes are visible on
            // the next read.
            accounts.ModifyAccountInfo(this.Config, Iban, factory.Create(Iban, "Renamed", null, TransmissionModes.PostFinanceEFinance, null, null, null, newCredentials));
            Assert.Equal("Renamed", accounts.GetAccountInfo(this.Config, Iban).Title);
            Assert.Equal("new-pw", accounts.GetAccountInfo(this.Config, Iban).PostFinanceCredentials.Password);

            // Removal returns only the IBANs that existed, so the unknown second IBAN is left out.
            Assert.Equal(new[] { Iban }, accounts.RemoveAccountsInfos(this.Config, Iban, "CH5604835012345678009"));
            Assert.Empty(accounts.GetIbans(this.Config));
        }

        /// <summary>
        /// Builds a 12.50 CHF notification with fixed reference fields. Only the id and the
        /// accounting date vary between calls.
        /// </summary>
        IBvrNotification Bvr(string id, DateTime? accountingDate)
        {
            return InterfaceProvider.Provide<IBvrNotificationFactory>().Create(id, "002", null, true, false, "010000001", "000000000000000000000012345", "CHF", 12.5M,
                null, null, null, null, accountingDate, null, null, null);
        }

        [Fact]
        public void BvrsAreAcknowledgedAndCounted()
        {
            var bvrs = this.Get<IBvrEngine>();
            // The two notifications get different accounting dates, and both are returned in the
            // order given.
            Assert.Equal(new[] { "b1", "b2" }, bvrs.AddBvrs(this.Config, this.Bvr("b1", new DateTime(2015, 1, 3)), this.Bvr("b2", new DateTime(2015, 1, 2))));
            // The unknown id is ignored; only existing notifications are acknowledged and
            // returned.
            Assert.Equal(new[] { "b1", "b2" }, bvrs.SetBvrsAcknowledged(this.Config, "b1", "b2", "missing"));
            // Unacknowledging b2 moves it back to Received, leaving one notification in each
            // status.
            Assert.Equal(new[] { "b2" }, bvrs.UnackBvrs(this.Config, "b2"));

            Assert.Equal(1, bvrs.GetBvrsCount(this.Config, BvrStatuses.Acknowledged));
            Assert.Equal(1, bvrs.GetBvrsCount(this.Config, BvrStatuses.Received));
            Assert.Equal(new[] { "b1" }, bvrs.GetBvrs(this.Config, BvrStatuses.Acknowledged).Select(b => b.Identification).ToList().Wait());
            // 0 and 10 are the paging window; b1 is the only acknowledged notification.
            Assert.Equal(new[] { "b1" }, bvrs.GetAcknowledgedBvrsIds(this.Config, 0, 10));

            // One without an accounting date is acknowledged and listed too.
            bvrs.AddBvrs(this.Config, this.Bvr("b3", null));
            Assert.Equal(new[] { "b3" }, bvrs.SetBvrsAcknowledged(this.Config, "b3"));
            // Sorted because the listing order with a null date is not checked.
            Assert.Equal(new[] { "b1", "b3" }, bvrs.GetAcknowledgedBvrsIds(this.Config, 0, 10).OrderBy(id => id));
        }

        [Fact]
        public void StatementsAreStoredAndListed()
        {
            var statements = this.Get<IStatementReportEngine>();
            var factory = InterfaceProvider.Provide<IStatementReportFactory>();
            // The two reports differ by id, sequence number and period; each has no statements.
            var s1 = factory.Create("s1", 1, null, new DateTime(2015, 1, 1), new DateTime(2015, 1, 31), null, new IStatement[0]);
            var s2 = factory.Create("s2", 2, null, new DateTime(2015, 2, 1), new DateTime(2015, 2, 28), null, new IStatement[0]);

            // Returns the ids stored. Adding s1 again returns nothing, so duplicates are skipped.
            Assert.Equal(new[] { "s1", "s2" }, statements.AddStatementReports(this.Config, s1, s2));
            Assert.Empty(statements.AddStatementReports(this.Config, s1));
            Assert.Equal(new[] { "s1", "s2" }, statements.GetStatementReports(this.Config).Select(s => s.Identification).ToList().Wait().OrderBy(id => id));
        }

        [Fact]
        public void StoreOfAnOlderVersionIsMigrated()
        {
            // A 1.0 store keeps BVRs under Queues/Bvr with only their v11 line (accounting date 2015-01-03).
            var line = "0020100000010000000000000000000000123450000012345000000000015010115010215010300000000000000000000000";
            // The notifications are written in the old folder layout, each carrying the line set
            // by WithV11Line and no accounting date.
            var factory = InterfaceProvider.Provide<IBvrNotificationFactory>();
            // Writes straight into the store, bypassing the engines, then commits so that Open
            // sees an old store.
            using (var store = InterfaceProvider.Provide<IStoreFactory>().Create(this.Config))
            {
                // Stamps the store as version 1.0, the version the migration starts from.
                Assert.True(store.TryInsertVersion(this.Config, "1.0"));
                store.WriteFile(this.Config, Path.Combine("Queues", "Bvr", "Received", "r1"), factory.ExportToJson(factory.WithV11Line(this.Bvr("r1", null), line)).ToUTF8Bytes());
                store.WriteFile(this.Config, Path.Combine("Queues", "Bvr", "Acknowledged", "a1"), factory.ExportToJson(factory.WithV11Line(this.Bvr("a1", null), line)).ToUTF8Bytes());
                store.ApplyChanges(this.Config, "1.0 store").Wait();
            }

            // Open runs the migration, which moves the notifications into the current layout.
            var bvrs = this.Open().Get<IBvrEngine>();
            // Wait returns the single received notification. Its accounting date was null when
            // written, so the value comes from the migration.
            Assert.Equal(new DateTime(2015, 1, 3), bvrs.GetBvrs(this.Config, BvrStatuses.Received).Wait().AccountingDate);
            Assert.Equal(new[] { "a1" }, bvrs.GetAcknowledgedBvrsIds(this.Config, 0, 10));
            Assert.Equal(1, bvrs.GetBvrsCount(this.Config, BvrStatuses.Acknowledged));

            // Releases the engine provider before a separate store reads the version. Setting
            // Provider to null keeps Dispose from disposing it again.
            this.Provider.Dispose();
            this.Provider = null;
            using (var store = InterfaceProvider.Provide<IStoreFactory>().Create(this.Config))
            {
                // The migration left the store at version 1.2.
                Assert.Equal("1.2", store.GetVersion(this.Config));
            }
        }
    }
}

/*
 * Builds one store for a user configuration and a fixed set of engines that all share it, each
 * stored under the interface it serves. Callers fetch an engine by that interface type. Disposing
 * the provider disposes every engine first and then the shared store, so no engine should be used
 * after that.
 */
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Engine.Account;
using Quanotra.Payment.Engine.Bvr;
using Quanotra.Payment.Engine.Implementation.Account;
using Quanotra.Payment.Engine.Implementation.Bvr;
using Quanotra.Payment.Engine.Implementation.Payment;
using Quanotra.Payment.Engine.Implementation.Statement;
using Quanotra.Payment.Engine.Implementation.StatusReport;
using Quanotra.Payment.Engine.Implementation.Tff;
using Quanotra.Payment.Engine.Payment;
using Quanotra.Payment.Engine.Statement;
using Quanotra.Payment.Engine.StatusReport;
using Quanotra.Payment.Engine.Tff;
using Quanotra.Payment.Storage.Store;
using System;
using System.Collections.Generic;

namespace Quanotra.Payment.Engine.Implementation
{
    internal class EngineProvider : IEngineProvider
    {
        /// <summary>
        /// Keyed by interface type, not by concrete class, so lookups must use the interface, e.g.
        /// Get&lt;ICommitEngine&gt;().
        /// </summary>
        private readonly Dictionary<Type, IEngine> Engines;
        private readonly IStore Store;

        public EngineProvider(IUserConfig config)
        {
            this.Engines = new Dictionary<Type, IEngine>();
            // The store is created before the engines because every engine constructor receives
            // it, and all eleven engines below share this single instance.
            this.Store = Base.InterfaceProvider.Provide<Storage.Store.IStoreFactory>().Create(config);

            this.Engines.Add(typeof(IPaymentEngine), new PaymentEngine(this.Store));
            this.Engines.Add(typeof(IArchiveEngine), new ArchiveEngine(this.Store));
            this.Engines.Add(typeof(IBvrEngine), new BvrEngine(this.Store));
            this.Engines.Add(typeof(IBvImageFolder), new BvImageFolder(this.Store));
            this.Engines.Add(typeof(IStatusReportEngine), new StatusReportEngine(this.Store));
            this.Engines.Add(typeof(IStatementReportEngine), new StatementReportEngine(this.Store));
            this.Engines.Add(typeof(ITemporaryFilesFolder), new TemporaryFilesFolder(this.Store));
            this.Engines.Add(typeof(IRawPaymentFileEngine), new RawPaymentFileEngine(this.Store));
            this.Engines.Add(typeof(IAccountInfoEngine), new AccountInfoEngine(this.Store));
            this.Engines.Add(typeof(ICommitEngine), new CommitEngine(this.Store));
            this.Engines.Add(typeof(IMigrationEngine), new MigrationEngine(this.Store));
        }

        /// <summary>
        /// Throws ArgumentException for any type not registered in the constructor, including the
        /// concrete engine classes themselves.
        /// </summary>
        public T Get<T>()
        {
            if (this.Engines.TryGetValue(typeof(T), out IEngine engine))
            {
                return (T)engine;
            }

            throw new ArgumentException($"Engine { typeof(T).FullName } dows not exist");
        }

        public IEngine Get(Type type)
        {
            if (this.Engines.TryGetValue(type, out IEngine engine))
            {
                return engine;
            }

            throw new ArgumentException($"Engine { type.FullName } dows not exist");
        }

        /// <summary>
        /// Engines are disposed first and the store last, since every engine holds a reference to
        /// that one store.
        /// </summary>
        public void Dispose()
        {
            foreach (var engine in this.Engines.Values)
            {
                engine.Dispose();
            }

            this.Store.Dispose();
        }
    }
}

using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Model.Payment;
using System;
using System.Collections.Generic;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    /// <summary>
    /// This command, when sent to the api, adds the valid payments filled with its data to the order and applies the changes to the data store
    /// </summary>
    internal sealed class ImportPaymentsCommand : Command
    {
        /// <summary>
        /// Constructor of the Import payments command
        /// </summary>
        public ImportPaymentsCommand(Guid identification, IUserConfig userConfig, IEnumerable<IAtomicPayment> payments, Boolean isSalary, Boolean? batchBooking, AdviceModes? adviceMode) : base(identification, userConfig, CommandTypes.ImportPayments, FluxTypes.Import)
        {
            // Passing FluxTypes.Import makes CommandProcessor collect this command's events and
            // warnings into a flux event.
            this.Payments = payments;
            this.IsSalary = isSalary;
            this.BatchBooking = batchBooking;
            this.AdviceMode = adviceMode;
        }

        /// <summary>
        /// Checks the validity of the command
        /// </summary>
        public override void Check()
        {
            base.Check();
            // An empty sequence is accepted. The run then creates no orders and reports a single
            // operation.
            if (this.Payments == null)
            {
                throw new ArgumentNullException("Payments");
            }
        }

        public IEnumerable<IAtomicPayment> Payments { get; }
        public Boolean IsSalary { get; }
        /// <summary>
        /// BatchBooking and AdviceMode are passed unchanged to every order created.
        /// </summary>
        public Boolean? BatchBooking { get; }
        public AdviceModes? AdviceMode { get; }
    }
}

/*
 * Turns a DTA file into a payment order. The file is parsed into payments, and each payment is
 * added to the payment engine. An order is then created, all payments are released into it, and it
 * is marked as DTA. Only when that whole chain succeeds does Run store the DTA file, apply the
 * changes and dispatch three flux events; otherwise it throws. The cancellation token is checked
 * before storing and before dispatching, but not during creation.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Base;
using Quanotra.Payment.Business.Dta;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Dta;
using Quanotra.Payment.Engine.Payment;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Transmission;


namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal class CreateDtaOrderCommandRunner : CommandRunner
    {
        public override async Task Run(ICommand command, CancellationToken token)
        {
            var cmd = command as CreateDtaOrderCommand;

            var dtaParser = InterfaceProvider.Provide<IDtaParser>();
            var payments  = dtaParser.Parse(cmd.UserConfig, cmd.DtaFile);

            // Creation ignores the token. AddToStore and DispatchFluxEvent each skip their work if
            // cancellation was requested, and Run still logs success afterwards.
            if (this.CreateDtaOrder(cmd, payments, token))
            {
                // The store is written and changes applied before any event is dispatched, so
                // listeners are notified only after the commit.
                await this.AddToStore(cmd, token).ConfigureAwait(false);

                await this.DispatchFluxEvent(cmd, payments, token).ConfigureAwait(false);
            }
            else
            {
                // The exception ends Run here, so the caller learns that no order was created.
                throw new System.InvalidOperationException(string.Format("The dta order with id {0} could not be created", cmd.OrderId));
            }

            this.Logger.WriteLine(cmd.UserConfig, "Api::CommandProcessor - Processing of dta payments correctly executed");
        }

        /// <summary>
        /// Returns false at the first payment that AddPayment rejects, and also when order creation
        /// fails. It also returns false when the release count falls short: with three payments, a
        /// release returning two ids gives false. Otherwise the result is whatever SetOrderAsDta
        /// returns.
        /// </summary>
        private bool CreateDtaOrder(CreateDtaOrderCommand cmd, IEnumerable<IAtomicPayment> payments, CancellationToken token)
        {
            var paymentEngine = InterfaceProvider.Provide<IPaymentEngine>();

            foreach (var payment in payments)
            {
                if (!paymentEngine.AddPayment(cmd.UserConfig, payment.Identification, payment))
                {
                    return false;
                }
            }

            if (paymentEngine.CreateOrder(cmd.UserConfig, cmd.OrderId, cmd.Title, cmd.Text, cmd.IsPrivate))
            {
                // This compares only the number of released ids with the number of payments, not
                // which ids came back. The payments sequence is enumerated again here for both
                // Select and Count.
                if (paymentEngine.ReleasePayments(cmd.UserConfig, cmd.OrderId, payments.Select(p => p.Identification).ToArray()).Count() == payments.Count())
                {
                    return paymentEngine.SetOrderAsDta(cmd.UserConfig, cmd.OrderId);
                }
            }

            return false;
        }

        /// <summary>
        /// Reads the order info after the commit, then sends three events in this order: order
        /// created, pending payments added, and the order's payment ids added.
        /// </summary>
        private async Task DispatchFluxEvent(CreateDtaOrderCommand cmd, IEnumerable<IAtomicPayment> payments, CancellationToken token)
        {
            if (!token.IsCancellationRequested)
            {
                var paymentEngine = InterfaceProvider.Provide<IPaymentEngine>();
                var orderInfo = paymentEngine.GetOrderInfo(cmd.UserConfig, cmd.OrderId);

                await this.FluxManager.DispatchFluxEvent(cmd.Identification, cmd.UserConfig.Issuer, new OrderCreatedFluxEvent(orderInfo));

                await this.FluxManager.DispatchFluxEvent(cmd.Identification, cmd.UserConfig.Issuer, new PendingPaymentsAddedFluxEvent(payments));

                // The order id comes from the fetched order info here, not from the command.
                await this.FluxManager.DispatchFluxEvent(cmd.Identification, cmd.UserConfig.Issuer, new OrderPaymentsAddedFluxEvent(orderInfo.OrderId, payments.Select(p => p.Identification).ToList()));
            }
        }

        private async Task AddToStore(CreateDtaOrderCommand cmd, CancellationToken token)
        {
            if (!token.IsCancellationRequested)
            {
                // The DTA file is stored under the order id before ApplyChanges commits it with a
                // descriptive message.
                InterfaceProvider.Provide<IDtaFileEngine>().AddDtaFile(cmd.UserConfig, cmd.OrderId, cmd.DtaFile);
                
                await InterfaceProvider.Provide<IEngine>().ApplyChanges(cmd.UserConfig, string.Format("Create dta order with id {0}", cmd.OrderId)).ConfigureAwait(false);
            }
        }
    }
}

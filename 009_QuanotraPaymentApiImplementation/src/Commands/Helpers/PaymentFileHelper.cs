/*
 * Changes the queue state of all payments belonging to one payment file, commits that change and
 * then reports it as a payments-queue flux event. A transmitted file is found from its file name,
 * and its payment ids are marked Transmitted. An aborted file is found by searching the user's
 * file definitions for one containing a given payment id, and its payments go back to Released. In
 * both paths the queue update comes first, then the commit, then the event dispatch.
 */
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Implementation.Fluxes;
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Business.Payment.Generation;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Collections;
using Quanotra.Payment.Engine.Queues;
using Quanotra.Payment.Model.Payment;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands.Helpers
{
    class PaymentFileHelper
    {
        public async Task SetPaymentFileTransmitted(FluxesManager fluxManager, ICommand cmd, string fileName, CancellationToken token)
        {
            // Cancellation is checked only here on entry; once the lookups start, every later step
            // runs to completion.
            if (token.IsCancellationRequested) { return; }

            var paymentFileId = Base.InterfaceProvider.Provide<IPaymentFileFactory>().GetIdentificationFromFileName(fileName);
            // This is a lazy iterator, so the file definition is looked up again each time it is
            // enumerated: once in ToArray and again wherever the event reads it.
            var paymentsIds = this.GetPaymentsIdsFromFileId(cmd.UserConfig, paymentFileId);

            await this.SetPaymentsTransmitted(cmd.UserConfig, paymentsIds);

            await fluxManager.DispatchFluxEvent(cmd.Identification, cmd.UserConfig.Issuer, Api.Responses.FluxTypes.PaymentsQueue, new PaymentsStatusEvent(PaymentStatuses.Transmitted, paymentsIds));
        }

        public async Task SetPaymentFileAbortedFromPaymentId(FluxesManager fluxManager, ICommand cmd, string paymentId, CancellationToken token)
        {
            if (token.IsCancellationRequested) { return; }

            var ids = Base.InterfaceProvider.Provide<IPaymentFileDefinitionCollection>().GetPaymentFileDefinitionIds(cmd.UserConfig);

            // Only the first file whose orders include the payment is released, because of the
            // break below. If no file matches, nothing is changed or dispatched.
            foreach (var id in ids)
            {
                var paymentsIds = this.GetPaymentsIdsFromFileId(cmd.UserConfig, id);

                if (paymentsIds.Contains(paymentId))
                {
                    await this.SetPaymentsReleased(cmd.UserConfig, paymentsIds);

                    await fluxManager.DispatchFluxEvent(cmd.Identification, cmd.UserConfig.Issuer, Api.Responses.FluxTypes.PaymentsQueue, new PaymentsStatusEvent(PaymentStatuses.Released, paymentsIds));
                    break;
                }
            }
        }

        /// <summary>
        /// Flattens the file's Orders values, each a sequence of payment ids, into one sequence.
        /// The definition is fetched on first enumeration, not when this method is called.
        /// </summary>
        private IEnumerable<string> GetPaymentsIdsFromFileId(Base.Config.IUserConfig config, string paymentFileId)
        {
            var paymentFile = Base.InterfaceProvider.Provide<IPaymentFileDefinitionCollection>().GetPaymentFileDefinition(config, paymentFileId);

            foreach (var value in paymentFile.Orders.Values)
            {
                foreach (var paymentId in value)
                {
                    yield return paymentId;
                }
            }
        }

        private async Task SetPaymentsTransmitted(Base.Config.IUserConfig config, IEnumerable<string> paymentsIds)
        {
            // The queue change is made before ApplyChanges so that the commit includes it.
            Base.InterfaceProvider.Provide<IPaymentQueue>().SetPaymentsTransmitted(config, paymentsIds.ToArray());

            await Base.InterfaceProvider.Provide<ICommitEngine>().ApplyChanges(config, "Set some payments to Transmitted state").ConfigureAwait(false);
        }

        private async Task SetPaymentsReleased(Base.Config.IUserConfig config, IEnumerable<string> paymentsIds)
        {
            Base.InterfaceProvider.Provide<IPaymentQueue>().UntransmitPayments(config, paymentsIds.ToArray());

            await Base.InterfaceProvider.Provide<ICommitEngine>().ApplyChanges(config, "Set some payments from Transmitted to Release state").ConfigureAwait(false);
        }

        /// <summary>
        /// Created on first access and reused afterwards; the private constructor leaves this as
        /// the only way to get an instance.
        /// </summary>
        public static PaymentFileHelper Instance
        {
            get
            {
                if (PaymentFileHelper.instance == null)
                {
                    PaymentFileHelper.instance = new PaymentFileHelper();
                }
                return PaymentFileHelper.instance;
            }
        }

        private PaymentFileHelper()
        {
        }


        private static PaymentFileHelper instance;
    }
}

/*
 * Entry point for payment file generation. It groups the atomic payments into orders by a
 * composite key and hands the groups to FileGenerator, which returns the finished payment file.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Model.Payment.Factories;
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Payment.Business.Payment.Generation;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Storage.Log;
using Quanotra.Payment.Business.Implementation.Utils;
using Quanotra.Payment.Business.Implementation.Payment.Generation.Generators;
using Quanotra.Payment.Business.Payment;

namespace Quanotra.Payment.Business.Implementation.Payment.Generation
{
    internal sealed class PaymentGenerator : IPaymentGenerator
    {
        public IPaymentFile Generate(IUserConfig config, Guid paymentFileId, IEnumerable<IAtomicPayment> payments, IOrderGenerationOptions generationOptions)
        {
            InterfaceProvider.Provide<ILogger>()
                             .WriteLine(config, "Business::Generation - Starting generation procedure. Splitting into orders");

            IEnumerable<IGrouping<PaymentOrderKey, IAtomicPayment>> paymentOrders = SplitIntoPaymentOrders(payments);

            // Count() runs the grouping once just for this log line. The GroupBy is lazy, so later
            // enumerations group the payments again.
            InterfaceProvider.Provide<ILogger>()
                             .WriteLine(config, $"Business::Generation - {paymentOrders.Count()} order(s) found");

            return paymentOrders.GenerateFile(config, paymentFileId, generationOptions);
        }

        /// <summary>
        /// Payments whose keys compare equal share a group. Each key field differs per group, so,
        /// for example, two currencies for one debtor give two separate PmtInf orders.
        /// </summary>
        private IEnumerable<IGrouping<PaymentOrderKey, IAtomicPayment>> SplitIntoPaymentOrders(IEnumerable<IAtomicPayment> payments)
        {
            return payments.GroupBy(p => new PaymentOrderKey(p.Debtor, p.RequestedExecutionDate, p.Currency, p.PaymentMethod, p.LocalInstrument, p.ServiceLevel));
        }
    }
}

/*
 * Builds a SEPA payment in EUR, with remittance information made from a creditor reference instead
 * of free text.
 */
using System;
using Quanotra.Payment.Base;
using Quanotra.Payment.Business.Payment;
using Quanotra.Payment.Business.Payment.Factories;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Payment.Factories;

namespace Quanotra.Payment.Business.Implementation.Payment.Factories
{
    internal sealed class SepaPaymentFactory : ISepaPaymentFactory
    {
        public IAtomicPayment Create(string identification, IParty debtor, IParty creditor, decimal? amount,
            DateTime? requestedExecutionDate, string creditorReference, string reason)
        {
            // PaymentTypeFactory replaces the null charge bearer with Slev and sets the service
            // level to Sepa.
            return PaymentTypes.SepaPayment.Create(identification, debtor, creditor, amount, "EUR", null,
                requestedExecutionDate,
                InterfaceProvider.Provide<IRemittanceInformationFactory>().CreateFromCreditorReference(creditorReference), reason);
        }
    }
}

/*
 * Contract that turns a set of atomic payments into one payment file, keyed by the given Guid and
 * shaped by the generation options.
 */
using System;
using System.Collections.Generic;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Business.Payment.Generation
{
    public interface IPaymentGenerator
    {
        IPaymentFile Generate
            (
            IUserConfig config,
            Guid paymentFileId,
            IEnumerable<IAtomicPayment> payments,
            IOrderGenerationOptions generationOptions
            );
    }
}

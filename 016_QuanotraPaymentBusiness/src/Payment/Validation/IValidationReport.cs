/*
 * Result of validating one payment: its identification, with warnings and errors kept in separate
 * sequences.
 */
using System.Collections.Generic;

namespace Quanotra.Payment.Business.Payment.Validation
{
    public interface IValidationReport
    {
        string PaymentIdentification { get; }

        IEnumerable<IValidationReportWarning> Warnings { get; }
        IEnumerable<IValidationReportError> Errors { get; }
    }
}

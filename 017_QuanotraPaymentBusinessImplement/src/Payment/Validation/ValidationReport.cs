/*
 * Immutable set of warnings and errors from validation, optionally tagged with a payment
 * identification. Single-entry constructors wrap one or more warnings or errors; the merging
 * constructors concatenate the lists of child reports. Every path ends in the constructor that
 * takes two sequences. Validators compose by nesting: each returns a report, and its parent merges
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Business.Exceptions;
using Quanotra.Payment.Business.Payment.Validation;

namespace Quanotra.Payment.Business.Implementation.Payment.Validation
{
    internal sealed class ValidationReport : IValidationReport
    {
        /// <summary>
        /// With no argument this builds an empty report with a null identification; it is the
        /// overload used for new ValidationReport().
        /// </summary>
        public ValidationReport(
            string paymentIdentification = null
        ) : this(
            warnings: new List<ValidationReportWarning>(),
            errors: new List<ValidationReportError>()
        )
        {
            this.PaymentIdentification = paymentIdentification;
        }

        public ValidationReport(
            string paymentIdentification,
            params IValidationReportWarning[] warnings
        ) : this(warnings)
        {
            this.PaymentIdentification = paymentIdentification;
        }

        public ValidationReport(params IValidationReportWarning[] warnings) : this(
            warnings: warnings,
            errors: new List<ValidationReportError>()
        )
        { }

        public ValidationReport(
            string paymentIdentification,
            params IValidationReportError[] errors
        ) : this(errors)
        {
            this.PaymentIdentification = paymentIdentification;
        }

        public ValidationReport(params IValidationReportError[] errors) : this(
            warnings: new List<ValidationReportWarning>(),
            errors: errors
        )
        { }

        public ValidationReport(
            string paymentIdentification,
            params IValidationReport[] reports
        ) : this(reports)
        {
            this.PaymentIdentification = paymentIdentification;
        }

        /// <summary>
        /// SelectMany is lazy, so the merged lists are assembled each time Warnings or Errors is
        /// enumerated. Child identifications are dropped; only the outer constructors set one.
        /// </summary>
        public ValidationReport(
            params IValidationReport[] reports
        ) : this(
            warnings: reports.SelectMany(r => r.Warnings),
            errors: reports.SelectMany(r => r.Errors)
        )
        { }

        public ValidationReport(
            string paymentIdentification,
            IEnumerable<IValidationReportWarning> warnings,
            IEnumerable<IValidationReportError> errors
        ) : this(warnings, errors)
        {
            this.PaymentIdentification = paymentIdentification;
        }

        public ValidationReport(
            IEnumerable<IValidationReportWarning> warnings,
            IEnumerable<IValidationReportError> errors
        )
        {
            this.Warnings = warnings;
            this.Errors = errors;
        }

        public string PaymentIdentification { get; }
        public IEnumerable<IValidationReportWarning> Warnings { get; }
        public IEnumerable<IValidationReportError> Errors { get; }

        /// <summary>
        /// Shared instance returned by validators that have nothing to report.
        /// </summary>
        public static readonly ValidationReport Empty = new ValidationReport();
    }
}

/*
 * Event of type ValidationReport that carries one payment validation report, stored as passed in.
 */
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Business.Payment.Validation;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    internal sealed class ValidationReportEvent : Event
    {
        public ValidationReportEvent(IValidationReport validationReport) : base(EventTypes.ValidationReport)
        {
            this.ValidationReport = validationReport;
        }

        public IValidationReport ValidationReport { get; }
    }
}

/*
 * A warning finding with the same field path and message shape as ValidationReportError; the
 * separate type lets ValidationReport keep warnings apart from errors.
 */
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Business.Exceptions;
using Quanotra.Payment.Business.Payment.Validation;

namespace Quanotra.Payment.Business.Implementation.Payment.Validation
{
    internal sealed class ValidationReportWarning : IValidationReportWarning
    {
        public ValidationReportWarning(
            string fieldName,
            string message
        )
        {
            this.FieldName = fieldName;
            this.Message = message;
        }

        public string FieldName { get; }
        public string Message { get; }
    }
}

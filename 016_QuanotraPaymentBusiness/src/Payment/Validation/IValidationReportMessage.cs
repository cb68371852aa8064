/*
 * A validation message paired with the name of the field it concerns.
 */
namespace Quanotra.Payment.Business.Payment.Validation
{
    public interface IValidationReportMessage
    {
        string FieldName { get; }
        string Message { get; }
    }
}

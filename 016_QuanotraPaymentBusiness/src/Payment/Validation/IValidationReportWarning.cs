namespace Quanotra.Payment.Business.Payment.Validation
{
    /// <summary>
    /// A validation message that does not block the payment.
    /// </summary>
    public interface IValidationReportWarning : IValidationReportMessage
    {
    }
}

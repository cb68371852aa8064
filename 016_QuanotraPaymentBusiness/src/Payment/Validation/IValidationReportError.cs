namespace Quanotra.Payment.Business.Payment.Validation
{
    /// <summary>
    /// A validation message that blocks the payment.
    /// </summary>
    public interface IValidationReportError : IValidationReportMessage
    {
    }
}

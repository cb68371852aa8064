/*
 * Builds an IStatusReportMessage from an info text and a code.
 */
namespace Quanotra.Payment.Model.StatusReport.Factories
{
    public interface IStatusReportMessageFactory
    {
        IStatusReportMessage Create(string info, string code);
    }
}

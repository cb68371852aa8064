/*
 * Builds StatusReportMessage objects; the info text becomes Information and the code becomes Code.
 */
using Quanotra.Payment.Model.StatusReport;
using Quanotra.Payment.Model.StatusReport.Factories;

namespace Quanotra.Payment.Model.Implementation.StatusReport.Factories {
    internal class StatusReportMessageFactory : IStatusReportMessageFactory {
        public IStatusReportMessage Create(string info, string code) {
            return new StatusReportMessage(info, code);
        }
    }
}

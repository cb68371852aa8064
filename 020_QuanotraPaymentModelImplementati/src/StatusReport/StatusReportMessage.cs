/*
 * Pairs an information text with a code; both are stored as given and may be null.
 */
using Quanotra.Payment.Model.StatusReport;

namespace Quanotra.Payment.Model.Implementation.StatusReport {
    internal class StatusReportMessage : IStatusReportMessage {
        public StatusReportMessage(string information, string code) {
            this.Information = information;
            this.Code = code;
        }
        public string Information { get; }
        public string Code { get; }
    }
}

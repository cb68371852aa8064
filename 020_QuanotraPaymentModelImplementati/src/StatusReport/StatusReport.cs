/*
 * Ties an order Guid and a payment identification to a report type, messages and field strings.
 * The two sequences are stored as given and can be null when the report was read from JSON.
 */
using Quanotra.Payment.Model.StatusReport;
using System;
using System.Collections.Generic;

namespace Quanotra.Payment.Model.Implementation.StatusReport {
    internal class StatusReport : IStatusReport {
        public StatusReport(Guid orderId, string paymentIdentification, StatusReportTypes type, IEnumerable<IStatusReportMessage> messages, IEnumerable<string> fields) {
            this.OrderId = orderId;
            this.PaymentIdentification = paymentIdentification;
            this.Type = type;
            this.Messages = messages;
            this.Fields = fields;
        }

        public Guid OrderId { get; }
        public string PaymentIdentification { get; }
        public StatusReportTypes Type { get; }
        public IEnumerable<IStatusReportMessage> Messages { get; }
        public IEnumerable<string> Fields { get; }
    }
}

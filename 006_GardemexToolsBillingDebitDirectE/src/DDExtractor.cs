/*
 * Reads a DDConfig out of an invoice XML document: the debit-direct fields come from fixed element
 * paths under Envelope/Body and are checked as they are read. The shared BaseExtractor.Extract
 * then fills in the rest of the same object before it is returned.
 */
namespace Gardemex.Tools.Billing.DebitDirect.Engine
{
    using System; // ReSharper disable once RedundantUsingDirective

    using System.Xml.Linq;

    using Gardemex.Tools.Billing.Shared.Core;
    using Gardemex.Tools.Billing.Shared.Xml;
    using Gardemex.Tools.Billing.Shared.Messages;

    public static class DDExtractor
    {
        public static DDConfig Extract(XDocument xml)
        {
            // The sender id is checked against a length of 17, the width of its field in
            // DDOrderBuilder's records. The due date must be present, parse as a date and pass
            // CheckExpired. The two accounts and the customer type are required, while the free
            // text may be absent.
            var config = new DDConfig()
            {
                DDSenderId = BaseExtractor.CheckLength(
                    BaseExtractor.GetValue(xml, "Envelope/Body/DebitDirect/SenderID"),
                    17,
                    ErrorHandlers.SenderIdError),
                DDDueDate = BaseExtractor.CheckExpired(BaseExtractor.ToDate(
                    BaseExtractor.CheckExists(
                        BaseExtractor.GetValue(xml, "Envelope/Body/Bill/Header/PaymentInformation/PaymentDueDate"),
                        "PaymentDueDate"))),
                DDDebAccount = BaseExtractor.CheckExists(
                    BaseExtractor.GetValue(xml, "Envelope/Body/DebitDirect/DebAccount"),
                    "DebAccount"),
                DDCrAccount = BaseExtractor.CheckExists(
                    BaseExtractor.GetValue(xml, "Envelope/Body/DebitDirect/CrAccount"),
                    "CrAccount"),
                DDCustomerType = BaseExtractor.CheckExists(
                    BaseExtractor.GetValue(xml, "Envelope/Body/DebitDirect/CustomerType"),
                    "CustomerType"),
                DDMessage = BaseExtractor.GetValue(xml, "Envelope/Body/Bill/Header/FreeText"),
            };

            BaseExtractor.Extract(config, xml);

            return config;
        }
    }
}

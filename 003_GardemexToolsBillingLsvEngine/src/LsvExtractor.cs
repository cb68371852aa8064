/*
 * Builds an LsvConfig from a bill's XML. Shared fields come through BaseExtractor, then the LSV
 * fields are read from fixed element paths. Required ones are checked with CheckExists, and the
 * sender id is length-checked against 5.
 */
using Gardemex.Tools.Billing.Shared.Core;
using Gardemex.Tools.Billing.Shared.Xml;
using System;
using System.Xml.Linq;

namespace Gardemex.Tools.Billing.Lsv.Engine
{
    public static class LsvExtractor
    {
        public static LsvConfig Extract(XDocument xml)
        {
            LsvConfig config = new LsvConfig();
            BaseExtractor.Extract(config, xml);
            config.BillerCountry = BaseExtractor.CleanupCountry(config.BillerCountry);
            config.PayerCountry = BaseExtractor.CleanupCountry(config.PayerCountry);
            config.LsvMode = BaseExtractor.CheckExists(BaseExtractor.GetValue(xml, "Envelope/Body/Lsv/Mode"), "Mode");
            // The creation date is taken from the clock, not the XML, and it decides which day's
            // file the record lands in.
            config.LsvCreationDate = System.DateTime.Now;
            // The processing date is the bill's payment due date, which must exist and pass
            // CheckExpired.
            config.LsvProcessingDate = BaseExtractor.CheckExpired(BaseExtractor.ToDate(BaseExtractor.CheckExists(BaseExtractor.GetValue(xml, "Envelope/Body/Bill/Header/PaymentInformation/PaymentDueDate"), "ProcessingDate")));
            config.LsvSenderId = BaseExtractor.CheckLength(BaseExtractor.GetValue(xml, "Envelope/Body/Lsv/SenderID"), 5, ErrorHandlers.SenderIdError);
            config.LsvDebAccount = BaseExtractor.CheckExists(BaseExtractor.GetValue(xml, "Envelope/Body/Lsv/DebAccount"), "DebAccount");
            config.LsvCrAccount = BaseExtractor.CheckExists(BaseExtractor.GetValue(xml, "Envelope/Body/Lsv/CrAccount"), "CrAccount");
            // Clearing numbers are derived from the accounts just read, so these lines must follow
            // the account lines.
            config.LsvDebNum = LsvExtractor.ExtractClearingNum(config.LsvDebAccount);
            config.LsvCrNum = LsvExtractor.ExtractClearingNum(config.LsvCrAccount);
            config.LsvMessage = BaseExtractor.GetValue(xml, "Envelope/Body/Bill/Header/FreeText");
            return config;
        }

        /// <summary>
        /// This takes five characters starting at offset 4, strips leading zeros and spaces, and
        /// right-pads the result to 5. For example, "CH1200123456…" gives "00123", then "123", then
        /// "123  ". An account shorter than 9 characters makes Substring throw.
        /// </summary>
        private static string ExtractClearingNum(string iban) => BaseRecordBuilder.PadString(iban.Substring(4, 5).TrimStart('0', ' '), 5, Padding.RightSpaces);
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Business.Format;
using Quanotra.Payment.Business.Implementation.Format;
using Quanotra.Payment.Business.Implementation.Resources.Pain002.V3;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.StatusReport;
using Quanotra.Payment.Model.StatusReport.Factories;

namespace Quanotra.Payment.Business.Implementation.Utils
{
    /// <summary>
    /// Helpers shared by the parsers: reading a classification back by format, and turning the
    /// identifiers and statuses of bank answers into model objects.
    /// </summary>
    internal static class ParsingExtensions
    {
        public static IEnumerable<IStatusReport> EmptyStatusReportsList => new List<IStatusReport>();

        private static readonly Regex GuidPattern = new Regex("[0-9a-fA-F]{32}");

        /// <summary>
        /// Files that a classifier tagged with this format and version.
        /// </summary>
        public static IEnumerable<IFile> OfFormat(this IFileClassification classification, FileFormats format, string version = "")
        {
            return ((FileClassification)classification).SupportedFiles
                .Where(file => file.Format == format && file.Version == version)
                .Select(file => file.File);
        }

        /// <summary>
        /// The Guid written in a generated identifier ("MSG" or "PMT" followed by the Guid in "N"
        /// format); Guid.Empty when there is none.
        /// </summary>
        public static Guid ExtractGuid(this string identification)
        {
            var match = identification == null ? null : GuidPattern.Match(identification);
            return match != null && match.Success ? Guid.ParseExact(match.Value, "N") : Guid.Empty;
        }

        public static IPaymentFileDefinition ExtractDefinition(this IEnumerable<IPaymentFileDefinition> definitions, string identification)
        {
            return definitions?.FirstOrDefault(definition => definition.Identification == identification);
        }

        /// <summary>
        /// Identification of the payment file that a status report answers.
        /// </summary>
        public static Guid ExtractDocumentIdentification(this Document document)
        {
            return document.CstmrPmtStsRpt.OrgnlGrpInfAndSts.OrgnlMsgId.ExtractGuid();
        }

        /// <summary>
        /// One message per status reason; no reasons give an empty list.
        /// </summary>
        public static IEnumerable<IStatusReportMessage> Parse(this StatusReasonInformation8[] reasons, IUserConfig config)
        {
            var factory = InterfaceProvider.Provide<IStatusReportMessageFactory>();

            return (reasons ?? new StatusReasonInformation8[0])
                .Select(reason => factory.Create(string.Join(" ", reason.AddtlInf ?? new string[0]), reason.Rsn?.Item))
                .ToList();
        }

        /// <summary>
        /// One status report per payment for a final group or order status; pending, received and
        /// partly accepted statuses give none.
        /// </summary>
        public static IEnumerable<IStatusReport> CreateStatusReports(this IEnumerable<string> paymentIds, Guid fileId, GroupStatus3Code status, IEnumerable<IStatusReportMessage> messages)
        {
            StatusReportTypes type;

            switch (status)
            {
                case GroupStatus3Code.RJCT:
                    type = StatusReportTypes.Rejected;
                    break;
                case GroupStatus3Code.ACWC:
                    type = StatusReportTypes.Changed;
                    break;
                case GroupStatus3Code.ACCP:
                case GroupStatus3Code.ACSC:
                case GroupStatus3Code.ACSP:
                case GroupStatus3Code.ACTC:
                    type = StatusReportTypes.Accepted;
                    break;
                default:
                    return EmptyStatusReportsList;
            }

            var factory = InterfaceProvider.Provide<IStatusReportFactory>();
            return paymentIds.Select(paymentId => factory.Create(fileId, paymentId, type, messages)).ToList();
        }
    }
}

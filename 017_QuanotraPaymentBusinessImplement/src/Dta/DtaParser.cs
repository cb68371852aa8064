/*
 * Converts one DTA file into atomic payments. The content is turned into text with ToWin1252String
 * and split into records. GroupAtomicPayments then groups the records per payment, and each group
 * is read through the DtaExtensions methods into one payment built by the factory.
 */
using System;
using System.Collections.Generic;
using Quanotra.Payment.Business.Dta;
using Quanotra.Payment.Business.Exceptions;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Model.Payment.Factories;
using System.Linq;

namespace Quanotra.Payment.Business.Implementation.Dta
{
    internal class DtaParser : IDtaParser
    {
        /// <summary>
        /// Any failure, including one from a single malformed record, is wrapped as a DtaProcessingError,
        /// so no payments are returned for the file.
        /// </summary>
        public IEnumerable<IAtomicPayment> Parse(IUserConfig config, IFile dtaFile)
        {            
            try
            {
               
                // ParseFile materializes the payment list itself, so the lazy per-group mapping
                // runs here and its exceptions reach the catch below.
                return ParseFile(config, dtaFile);               
            }
            catch (Exception e)
            {
                throw new ParsingException(
                    "The DTA file could not be processed",
                    ParsingException.Errors.DtaProcessingError, e
                );
            }
        }

        private IEnumerable<IAtomicPayment> ParseFile(IUserConfig config, IFile file)
        {
            var windows1252Content = file.Content.ToWin1252String();
            // Records are separated by CRLF; RemoveEmptyEntries drops a trailing break and any
            // blank lines.
            var lines = windows1252Content.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();

            if (lines.Count() == 1)
            {
                // Some banks such as Valiant produce pure content dta files without carriage return as
                // record separators. In these cases, we split by substring of 128 chars each
                lines = windows1252Content.SplitIntoChunks(128).ToList();
            }

            // Without ToList the payments would be built only when the caller enumerates them,
            // outside Parse's try block.
            return ExtractPayments(lines).ToList();
        }

        private IEnumerable<IAtomicPayment> ExtractPayments(IEnumerable<string> lines)
        {
            return lines.GroupAtomicPayments().Select(group => ExtractPayment(group));
        }

        private IAtomicPayment ExtractPayment(IEnumerable<string> group)
        {
            // All values come from the same record group; the transaction type is read again
            // inside each per-type reader rather than once here.
            var factory = InterfaceProvider.Provide<IAtomicPaymentFactory>();

            var identification = group.ExtractIdentification();
            var debtor = group.ExtractDebtor();
            var creditor = group.ExtractCreditor();
            var amount = group.ExtractAmount();
            var currency = group.ExtractCurrency();
            var remittanceInformation = group.ExtractRemittanceInformation();
            var requestedDate = group.ExtractRequestedDate();
            var reason = group.ExtractReason();
            var chargeBearer = group.ExtractChargeBearer();

            return factory.Create(
                identification,
                "",
                debtor,
                creditor,
                amount,
                currency,
                remittanceInformation,
                requestedDate,
                null,
                chargeBearer,
                null,
                null,
                reason
            );
        }
    }
}

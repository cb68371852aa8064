/*
 * Reads every pain.002 v3 file of a classification into status reports and merges them per
 * payment. Each file is deserialized to find the payment file it answers, the matching definition
 * is looked up, and Pain002Parser produces the reports. A file with no matching definition adds
 * nothing. A failure anywhere is wrapped in a single ParsingException.
 */
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Business.Exceptions;
using Quanotra.Payment.Business.Format;
using Quanotra.Payment.Business.Implementation.Format;
using Quanotra.Payment.Business.Implementation.Resources.Pain002.V3;
using Quanotra.Payment.Business.Implementation.Utils;
using Quanotra.Payment.Business.StatusReport;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.StatusReport;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Payment.Business.Implementation.StatusReport
{
    internal class StatusReportParser : IStatusReportParser
    {
        public IEnumerable<IStatusReport> Parse(IUserConfig config, IFileClassification files)
        {
            try
            {
                // The classification must be the concrete FileClassification; any other
                // implementation makes this null, and the resulting NullReferenceException is
                // wrapped below.
                var defs = (files as FileClassification).Definitions;
                var statusReports = files.OfFormat(FileFormats.Pain002, "3")
                    .SelectMany(file =>
                    {
                        // Definitions are looked up by the document's id in 32-digit "N" Guid
                        // form.
                        var paymentFileDef = defs.ExtractDefinition(ExtractPaymentFileIdentification(config, file).ToString("N"));
                       
                        if(paymentFileDef == null)
                        {
                            return ParsingExtensions.EmptyStatusReportsList;
                        }
                    
                        return ParseFile(config, file, paymentFileDef);
                    }).ToList();
                    
                // Both ToList calls keep enumeration inside the try, so errors from lazy parsing
                // and merging are wrapped as well.
                return Merge(config, statusReports).ToList();
            }
            catch (Exception ex)
            {
                // One error kind covers all files: a single bad file fails the whole batch, and no
                // partial result is returned.
                throw new ParsingException("Some of the received status report files could not be processed", ParsingException.Errors.StatusReportProcessingError, ex);
            }
        }

        public IEnumerable<IStatusReport> Merge(IUserConfig config, IEnumerable<IStatusReport> statusReports)
        {
            return StatusReportMerger.Merge(config, statusReports).ToList();
        }

        private IEnumerable<IStatusReport> ParseFile(IUserConfig config, IFile statusReportFile, IPaymentFileDefinition paymentFileDef)
        {
            // Each file is deserialized twice, once here and once in
            // ExtractPaymentFileIdentification.
            var document = XmlSerializers.Instance.Pain002v3.DeserializeXmlFile<Document>(statusReportFile);
            return new Pain002Parser().Parse(config, document, paymentFileDef).ToList();
        }

        private Guid ExtractPaymentFileIdentification(IUserConfig config, IFile statusReportFile)
        {
            var document = XmlSerializers.Instance.Pain002v3.DeserializeXmlFile<Document>(statusReportFile);
            return document.ExtractDocumentIdentification();
        }
    }
}

/*
 * Sorts incoming files, after unpacking any archives, into pain.002 v3 status reports that
 * StatusReportParser can read and a list of rejected file names. A file is valid only when its
 * type is pain.002 and the v3 serializer accepts its XML. Every other file is logged and skipped
 * rather than failing the call. The payment file definitions pass through unchanged, so the parser
 * can match reports to the files they answer.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Business.Format;
using Quanotra.Payment.Business.Implementation.Format;
using Quanotra.Payment.Business.Implementation.Resources.Pain002.V3;
using Quanotra.Payment.Business.Implementation.Utils;
using Quanotra.Payment.Business.StatusReport;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Storage.Log;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;

namespace Quanotra.Payment.Business.Implementation.StatusReport
{
    internal class StatusReportClassifier : IStatusReportClassifier
    {
        public IFileClassification Classify(IUserConfig config, IEnumerable<IFile> files,
            IEnumerable<IPaymentFileDefinition> definitions)
        {
            // classifies valid status report files by file extension = (PAIN002_3)
            var validStatusReportFiles = new List<BusinessFile>();
            var invalidFiles = new List<string>();
            
            // Archives are expanded first, so each contained file is classified on its own.
            var allFiles = files.SelectMany(f => f.Unarchive());

            foreach (var file in allFiles)
            {
                // Both checks must pass, and CanDeserializeXmlFile returns false rather than
                // throwing on malformed XML.
                if (file.IsOfType(FileFormats.Pain002) && XmlSerializers.Instance.Pain002v3.CanDeserializeXmlFile<Document>(file))
                {
                    validStatusReportFiles.Add(new BusinessFile(file, FileFormats.Pain002, "3"));
                }
                else
                {
                    invalidFiles.Add(file.FileName);
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, string.Format(CultureInfo.InvariantCulture,
                        "Business::StatusReport - File {0} does not have a valid pain002 format or extension and is ignored",
                        file.FileName));

                }
            }
            return new FileClassification(validStatusReportFiles, invalidFiles, definitions);
        }
    }
}

/*
 * Sorts incoming notification files into those the system can read and those it cannot. Classify
 * first expands every input file through Unarchive, then tries the typed XML deserializers on each
 * expanded file in a fixed order: camt054 version 4, camt054 version 2, then camt053 version 4.
 * The first deserializer that accepts the file sets the format and version stored in its
 * BusinessFile. Files that fail the type check or every deserializer are logged and kept only by
 * name. The definitions passed in are handed to the result unchanged.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Business.Format;
using Quanotra.Payment.Business.Implementation.Format;
using Quanotra.Payment.Business.Implementation.Resources.Camt053.V4;
using Quanotra.Payment.Business.Implementation.Resources.Camt054.V2;
using Quanotra.Payment.Business.Implementation.Resources.Camt054.V4;
using Quanotra.Payment.Business.Implementation.Utils;
using Quanotra.Payment.Business.Notification;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Storage.Log;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using static Quanotra.Payment.Business.Implementation.Utils.XmlExtensions;

namespace Quanotra.Payment.Business.Implementation.Notification
{
    class NotificationClassifier : INotificationClassifier
    {
        public NotificationClassifier()
        {

        }

        public IFileClassification Classify(IUserConfig config, IEnumerable<IFile> files, IEnumerable<IPaymentFileDefinition> definitions)
        {
            var supportedFiles   = new List<BusinessFile>();
            var unsupportedFiles = new List<string>();
            
            // SelectMany flattens archives, so one input archive can add several entries to either
            // list, and a plain file contributes only itself.
            foreach (var file in files.SelectMany(f => f.Unarchive()))
            {
                // Only XML files are tried; any other type is rejected without being parsed.
                if (file.IsOfType(FileFormats.Camt054))
                {
                    // The order of these attempts matters: a file accepted by the camt054 v4
                    // serializer is labelled version "4" even if v2 could also read it. The
                    // camt053 v4 attempt runs only for files that already passed the Camt054 type
                    // check.
                    if (Utils.XmlExtensions.CanDeserializeXmlFile<Resources.Camt054.V4.Document>(XmlSerializers.Instance.Camt054v4, file))
                    {
                        supportedFiles.Add(new BusinessFile(file, FileFormats.Camt054, "4"));
                    }
                    else if (Utils.XmlExtensions.CanDeserializeXmlFile<Resources.Camt054.V2.Document>(XmlSerializers.Instance.Camt054v2, file))
                    {
                        supportedFiles.Add(new BusinessFile(file, FileFormats.Camt054, "2"));
                    }
                    else if (Utils.XmlExtensions.CanDeserializeXmlFile<Resources.Camt053.V4.Document>(XmlSerializers.Instance.Camt053v4, file))
                    {
                        supportedFiles.Add(new BusinessFile(file, FileFormats.Camt053, "4"));
                    }
                    else
                    {
                        // Rejected files are recorded by FileName only and are never re-read, so a
                        // later step cannot recover their content from the classification.
                        unsupportedFiles.Add(file.FileName);
                        InterfaceProvider.Provide<ILogger>()
                                         .WriteLine(config, $"Business::Notification - File {file.FileName} does not have a valid camt054 format or extension and is ignored");
                    }
                }
                else
                {
                    unsupportedFiles.Add(file.FileName);
                    InterfaceProvider.Provide<ILogger>()
                                     .WriteLine(config, $"Business::Notification - File {file.FileName} does not have a valid camt054 format or extension and is ignored");
                }
            }

            // The result carries both lists and the unchanged definitions, so callers get the
            // rejected names next to the accepted files.
            return new FileClassification(supportedFiles, unsupportedFiles, definitions);
        }
    }
}

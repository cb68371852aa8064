/*
 * Sorts incoming payment-notification files into business files and unrecognized file names. Each
 * input is first expanded through Unarchive, and each resulting file is then tested against the
 * formats in a fixed order. camt.054 and camt.053 files must match by type and also deserialize
 * with the version 4 schema, while V11 and TIFF need only the type check. Matches are wrapped in a
 * BusinessFile tagged with a format and version, which BvrParser later uses to pick them out. Any
 * other file is logged and only its name is kept.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Business.Format;
using Quanotra.Payment.Business.Bvr;
using Quanotra.Payment.Business.Implementation.Format;
using System.Globalization;
using System.Linq;


namespace Quanotra.Payment.Business.Implementation.Bvr
{
    internal class BvrClassifier : IBvrClassifier
    {
        public IFileClassification Classify(IUserConfig config, System.Collections.Generic.IEnumerable<IFile> files)
        {
            var businessFiles = new System.Collections.Generic.List<BusinessFile>();
            var unrecognizedFiles = new System.Collections.Generic.List<string>();

            // SelectMany flattens the results of Unarchive, so the checks below run on the members
            // of an archive rather than on the archive itself.
            foreach (var file in files.SelectMany(f => f.Unarchive()))
            {
                //camt054, camt053, v11, tiff, tar.gz, zip
                if (file.IsOfType(FileFormats.Camt054) &&
                    Utils.XmlExtensions.CanDeserializeXmlFile<Resources.Camt054.V4.Document>(Implementation.Utils.XmlSerializers.Instance.Camt054v4, file))
                {
                    // Bank version for Camt054 v4
                    businessFiles.Add(new BusinessFile(file, FileFormats.Camt054, "4"));
                }
                else if (file.IsOfType(FileFormats.Camt053)
                    && Utils.XmlExtensions.CanDeserializeXmlFile<Resources.Camt053.V4.Document>(Utils.XmlSerializers.Instance.Camt053v4, file))
                {
                    // Bank version for Camt053 v4
                    businessFiles.Add(new BusinessFile(file, FileFormats.Camt053, "4"));
                }
                else if (file.IsOfType(FileFormats.V11))
                {
                    // V11 and TIFF files get an empty version, so later lookups select them by
                    // format alone.
                    businessFiles.Add(new BusinessFile(file, FileFormats.V11, ""));
                }
                else if (file.IsOfType(FileFormats.Tiff))
                {
                    businessFiles.Add(new BusinessFile(file, FileFormats.Tiff, ""));
                }
                else
                {
                    // Only the file name is kept for the caller; the content of an unrecognized
                    // file is dropped.
                    unrecognizedFiles.Add(file.FileName);

                    InterfaceProvider.Provide<Storage.Log.ILogger>().WriteLine(
                        config,
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "Business::Bvr - File {0} does not have a valid camt054, camt053, v11, tiff, tar.gz, zip format or extension and is ignored",
                            file.FileName
                        )
                    );
                }
            }

            return new FileClassification(businessFiles, unrecognizedFiles, null);
        }
    }
}

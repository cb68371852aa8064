/*
 * Turns classified BVR files into notifications and extracts their scanned images. Parse selects
 * the camt.053 and camt.054 files tagged with version "4" and the V11 files, and hands each group
 * to its dedicated parser. It concatenates the results in camt.053, camt.054, V11 order, and
 * passes through unchanged the strings that the V11 parser returns as its second result. Any
 * exception raised along the way becomes one ParsingException. ExtractImages returns the TIFF
 * files, shortening names that carry a hyphen-separated prefix.
 */
using Quanotra.Payment.Business.Bvr;
using Quanotra.Payment.Business.Exceptions;
using Quanotra.Payment.Model.Bvr;
using System.Collections.Generic;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Business.Format;
using Quanotra.Payment.Business.Implementation.Utils;
using System.Linq;
using System;
using Quanotra.Payment.Business.Implementation.Resources.Camt053.V4;
using Quanotra.Payment.Business.Implementation.Resources.Camt054.V4;
using Quanotra.Payment.Business.Implementation.Bvr.Parsers;

namespace Quanotra.Payment.Business.Implementation.Bvr
{
    internal class BvrParser : IBvrParser
    {
        public Tuple<IEnumerable<IBvrNotification>, IEnumerable<string>> Parse(IUserConfig config, IFileClassification files)
        {
            try
            {
                // ToList deserializes every camt file here, inside the try, so one broken file
                // fails the whole batch as a BvrProcessingError.
                var camt054v4 = files
                    .OfFormat(FileFormats.Camt054, "4")
                    .Select((file) => Utils.XmlExtensions.DeserializeXmlFile<Resources.Camt054.V4.Document>(XmlSerializers.Instance.Camt054v4, file))
                    .ToList();
                var camt053v4 = files
                    .OfFormat(FileFormats.Camt053, "4")
                    .Select((file) => Utils.XmlExtensions.DeserializeXmlFile<Resources.Camt053.V4.Document>(XmlSerializers.Instance.Camt053v4, file))
                    .ToList();

                // V11 files stay unread here; their content is read only inside BvrV11Parser.
                var v11Files = files.OfFormat(FileFormats.V11);
                IEnumerable<IBvrNotification> notifications = new BvrCamt053Parser().Parse(config, camt053v4);
                notifications = notifications.Concat(new BvrCamt054Parser().Parse(config, camt054v4));

                var v11 = new BvrV11Parser().Parse(config, v11Files);
                notifications = notifications.Concat(v11.Item1);

                // ToList forces the concatenated sequence to be evaluated inside the try, so a
                // failure raised while enumerating any parser's output is wrapped as well.
                return new Tuple<IEnumerable<IBvrNotification>, IEnumerable<string>>(notifications.ToList(), v11.Item2);
            }
            catch (Exception e)
            {
                throw new ParsingException(
                    "Some of the received bvr files could not be processed",
                    ParsingException.Errors.BvrProcessingError, e
                );
            }
        }

        public IEnumerable<IFile> ExtractImages(IUserConfig config, IFileClassification classification)
        {
            // ToList applies every rename once, here, instead of again on each later enumeration.
            return classification.OfFormat(FileFormats.Tiff).Select(image => this.RenameBvImage(config, image)).ToList();
        }

        private IFile RenameBvImage(IUserConfig config, IFile image)
        {
            var factory = InterfaceProvider.Provide<IFileFactory>();

            // The greedy first part of the pattern makes the split fall on the last hyphen, so
            // "batch-07-scan.tiff" becomes "scan.tiff". A name with no hyphen, or one not ending
            // in lowercase ".tiff", keeps its original file unchanged.
            var match = BvrParser.ImageNamePattern.Match(image.FileName);

            if (match.Success)
            {
                var name = match.Groups[1].Value;
                return factory.Create(name, image.Content);
            }
            return image;
        }

        static readonly System.Text.RegularExpressions.Regex ImageNamePattern = new System.Text.RegularExpressions.Regex(@"^.+-(.+\.tiff)$");
    }
}

/*
 * Wraps one generated pain.001 XML document with its identification and definition, and derives
 * the file name once at construction as the identification plus ".pain.001.xml". GenerateRawFile
 * turns the document into a UTF-8 string through the provided IXmlUtils. It then hands the encoded
 * bytes, with that name, to IFileFactory. ConstructFileName and ExtractIdentificationFromFileName
 * form a round trip: "ORD1" becomes "ORD1.pain.001.xml" and then "ORD1" again.
 */
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Business.Payment.Generation;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Storage.Log;
using System.Xml.Linq;
using Quanotra.Payment.Base;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Quanotra.Payment.Business.Exceptions;
using Quanotra.Payment.Base.Core;

namespace Quanotra.Payment.Business.Implementation.Payment.Generation
{
    internal sealed class PaymentFile : IPaymentFile
    {
        /// <summary>
        /// Anchored and case sensitive. The greedy group takes everything before the final suffix,
        /// so "a.b.pain.001.xml" yields "a.b", while "ORD1.PAIN.001.XML" does not match.
        /// </summary>
        private static readonly Regex FileNamePattern = new System.Text.RegularExpressions.Regex(@"^(.+)\.pain\.001\.xml$");

        public PaymentFile(
            string identification,
            XDocument content,
            IPaymentFileDefinition definition
        )
        {
            this.FileName = PaymentFile.ConstructFileName(identification);
            this.Identification = identification;
            this.Definition = definition;
            this.Content = content;
        }

        public IFile GenerateRawFile(IUserConfig config)
        {
            var xmlUtils = InterfaceProvider.Provide<IXmlUtils>();
            var fileFactory = InterfaceProvider.Provide<IFileFactory>();

            var xmlAsStr = xmlUtils.MakeUtf8String(this.Content);

            return fileFactory.Create(this.FileName, xmlAsStr.ToUTF8Bytes());
        }

        public string FileName { get; }
        public string Identification { get; }
        public IPaymentFileDefinition Definition { get; }
        public XDocument Content { get; }

        public static string ConstructFileName(string identification)
        {
            return string.Format(
                CultureInfo.InvariantCulture,
                "{0}.pain.001.xml",
                identification
            );
        }

        public static string ExtractIdentificationFromFileName(string fileName)
        {
            var match = FileNamePattern.Match(fileName);

            if (match.Success)
            {
                return match.Groups[1].Value;
            }

            // Reached for any other extension, and for a name that is only the suffix, since the
            // group needs at least one character.
            throw new System.ArgumentException("File name does not match the correct extension for a pain.001 file");
        }
    }
}

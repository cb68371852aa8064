using System;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Linq;
using Gardemex.Tools.Billing.Shared.Core;
using Gardemex.Tools.Billing.Shared.Exception;
using Gardemex.Tools.Billing.Shared.Messages;

namespace Gardemex.Tools.Billing.Shared.Signature
{
    /// <summary>
    /// Uses xmlsec1 to sign the input document.
    /// </summary>
    public class EnvelopedXmlSignGenerator
    {
        // Holds the certificate path and its password.
        private readonly CertManager certificateManager;

        /// <summary>
        /// Constructor that takes the certificate mamanger as argument.
        /// </summary>
        public EnvelopedXmlSignGenerator(CertManager manager)
        {
            certificateManager = manager;
        }

        /// <summary>
        /// Generates the signature of the XML document.
        /// To signe the document, the free xmlsec1 tool is called.
        /// </summary>
        /// <param name="document">The unsigned XML document.</param>
        /// <returns>The xml string of the signed document.</returns>
        public string SignXml(XmlDocument document)
        {
            var unsignedFilePath = Platform.GetTempFileName();
            // The signed output goes next to the temporary input and is named after it.
            var signedFilePath = unsignedFilePath + "_signed.xml";
            // insert a signature schema at the end of the envelope element
            var toWrite = document.OuterXml.Replace("</Envelope>", GetSignatureSchema() + "</Envelope>");

            // write the document to disk and sign it with xmlsec1
            FileManager.Write(unsignedFilePath, toWrite, System.Text.Encoding.UTF8);
            // xmlsec1 reads the unsigned file and writes the signed file. The template inserted
            // above must already be in place.
            CallExternalSigningTool(unsignedFilePath, signedFilePath);

            var signedXml = FileManager.Read(signedFilePath);
            // A missing or empty output file is treated as a signing failure.
            if (String.IsNullOrEmpty(signedXml))
            {
                throw new ProcessingException("Temporary signed file not found", UserMessages.SignMsg.Get());
            }

            return signedXml;
        }

        /// <summary>
        /// The name of the signature generator.
        /// </summary>
        public string Name
        {
            get { return "EnvelopedXmlSignGenerator"; }
        }

        /// <summary>
        /// Calls and runs xmlsec1 to generate a signed version
        /// of an unsigned XML document. The output file is written to the signed file path.
        /// </summary>
        /// <param name="unsignedXmlPath">The full file path of the unsigned XML doc. The file should exist.</param>
        private void CallExternalSigningTool(string unsignedXmlPath, string signedXmlPath)
        {
            try
            {
                // Standard error is redirected because any text on it is taken as a failure.
                var startInfo = new ProcessStartInfo()
                {
                    FileName = GetExternalSigningToolPath(),
                    Arguments = GetExternalSigningToolArgs(unsignedXmlPath, signedXmlPath),
                    UseShellExecute = false,
                    RedirectStandardError = true
                };

                var process = Process.Start(startInfo);

                // Standard error is read to the end before waiting, so the tool cannot block on a
                // full pipe while this waits for it to exit.
                var stdErr = process.StandardError.ReadToEnd();
                process.WaitForExit();

                // Failure is decided only by output on standard error. The exit code is not looked
                // at.
                if (!string.IsNullOrEmpty(stdErr))
                {
                    throw new ProcessingException("The 'xmlsec1' tool generated an error:" + Environment.NewLine + stdErr, UserMessages.SignMsg.Get());
                }
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                throw new ProcessingException("The system cannot find the 'xmlsec1' tool." + Environment.NewLine +
                                              "Hint: the searching directory is: " + Platform.GetAbsoluteExecutableDir() + Environment.NewLine + e.Message,
                    UserMessages.FileManagerMsg.Get(Platform.GetAbsoluteExecutableDir()));
            }
            catch (PlatformNotSupportedException)
            {
                throw new ProcessingException("The 'xmlsec1' tool cannot be executed on the current OS.", UserMessages.OsNotSupportedMsg.Get());
            }
        }

        /// <summary>
        /// Every argument is quoted, so paths and passwords containing spaces or quotes stay single
        /// arguments.
        /// </summary>
        private string GetExternalSigningToolArgs(string unsignedXmlPath, string signedXmlPath)
        {
            var args = new string[] {
                "--sign", "--pkcs12",
                certificateManager.Path,
                "--pwd", certificateManager.Pwd,
                "--output", signedXmlPath,
                unsignedXmlPath
            };

            return string.Join(" ", args.Select(QuoteArgument).ToArray());
        }

        /// <summary>
        /// Quotes one argument by Windows command-line rules. Backslashes before a quote are
        /// doubled and the quote is escaped. Trailing backslashes are doubled so they do not escape
        /// the closing quote. Example: C:\dir\ becomes "C:\dir\\".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var escaped = Regex.Replace(value ?? "", "(\\\\*)\"", "$1$1\\\"");
            escaped = Regex.Replace(escaped, "(\\\\+)$", "$1$1");
            return "\"" + escaped + "\"";
        }

        /// <summary>
        /// Template with empty DigestValue, SignatureValue and X509Data for xmlsec1 to fill. The
        /// second Reference covers the SignatureProperties object, so the timestamp is signed too.
        /// </summary>
        private string GetSignatureSchema()
        {
            var xmlSignNamespace = "http://www.w3.org/2000/09/xmldsig#";
            var xmlC14nNamespace = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315";
            // Local time. The zzz format adds the UTC offset to Time, for example 14:03:22+01:00.
            var now = DateTime.Now;

            return "<Signature Id=\"FisSignature\" xmlns=\"" + xmlSignNamespace + "\">" +
                "<SignedInfo><CanonicalizationMethod Algorithm=\"" + xmlC14nNamespace + "\" />" +
                "<SignatureMethod Algorithm=\"" + xmlSignNamespace + "rsa-sha1\" /><Reference URI=\"\"><Transforms>" +
                "<Transform Algorithm=\"" + xmlSignNamespace + "enveloped-signature\" /></Transforms>" +
                "<DigestMethod Algorithm=\"" + xmlSignNamespace + "sha1\" /><DigestValue /></Reference>" +
                "<Reference URI=\"#SignatureProperties\" Type=\"" + xmlSignNamespace + "SignatureProperties\">" +
                "<DigestMethod Algorithm=\"" + xmlSignNamespace + "sha1\" /><DigestValue /></Reference></SignedInfo>" +
                "<SignatureValue /><KeyInfo><X509Data /></KeyInfo>" +
                "<Object Id=\"SignatureProperties\">" +
                "<SignatureProperties xmlns=\"\">" +
                "<SignatureProperty Target=\"#FisSignature\" id=\"TimeStamp\">" +
                "<TimeStamp>" +
                "<Date>" + now.ToString("yyyy-MM-dd") + "</Date>" +
                "<Time>" + now.ToString("HH:mm:sszzz") + "</Time>" +
                "</TimeStamp>" +
                "</SignatureProperty>" +
                "</SignatureProperties></Object></Signature>";
        }

        private string GetExternalSigningToolPath()
        {
            // The tool is expected under tools\xmlsec1 beside the executable on Windows, and on
            // the PATH elsewhere.
            if (!Platform.IsRunningOnWindows())
            {
                return "xmlsec1";
            }
            return System.IO.Path.Combine(Platform.GetAbsoluteExecutableDir(), "tools", "xmlsec1", "xmlsec.exe");
        }
    }

    /// <summary>
    /// Some utility extension method to sign the XML document.
    /// </summary>
    public static class SignExtensions
    {
        /// <summary>
        /// Converts an XmlDocument to string with some formatting (the document does not move after the
        /// conversion, which can happend when calling toString() for example).
        /// </summary>
        /// <param name="doc">The parsed xmlDocument.</param>
        public static string Beautify(this XmlDocument doc)
        {
            var sb = new StringBuilder();

            var settings = new XmlWriterSettings
            {
                Encoding = System.Text.Encoding.UTF8,
                Indent = true,
                IndentChars = "  ",
                NewLineChars = Environment.NewLine,
                NewLineHandling = NewLineHandling.Replace
            };

            using (var writer = XmlWriter.Create(sb, settings))
            {
                doc.Save(writer);
            }

            // Writing to a StringBuilder declares utf-16 whatever Encoding is set, so the
            // declaration is rewritten to match the UTF-8 encoding used elsewhere.
            return sb.ToString().Replace("utf-16", "utf-8");
        }
    }
}

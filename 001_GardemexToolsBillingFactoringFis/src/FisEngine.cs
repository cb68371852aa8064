/*
 * Turns one Gardemex invoice file into a signed FIS factoring invoice, saves it and uploads it.
 * The invoice is loaded and extracted into a FisConfig, bound to the embedded FIS template,
 * generated, stripped of empty elements and signed. It is then written beside the input and sent
 * through FisClient. In check mode only loading and extraction run. Every failure is caught and
 * recorded on a ResultSet instead of propagating.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using static System.Text.Encoding;
using Gardemex.Tools.Billing.Shared;
using Gardemex.Tools.Billing.Shared.Core;
using static Gardemex.Tools.Billing.Shared.Core.ErrorHandlers;
using Gardemex.Tools.Billing.Shared.Exception;
using Gardemex.Tools.Billing.Shared.Signature;
using Gardemex.Tools.Billing.Shared.Xml;
using static Gardemex.Tools.Billing.Shared.Xml.InvoiceProducer;
using static Gardemex.Tools.Billing.Shared.Messages.UserMessages;

namespace Gardemex.Tools.Billing.Factoring.Fis.Engine
{
    public sealed class FisEngine : ServiceEngine
    {
        public FisEngine(IWaitForm form) : base(form)
        {
        }

        /// <summary>
        /// Expects at least three arguments: the certificate path at index 1, the password at index
        /// 2, and the invoice path last.
        /// </summary>
        public override void Execute(string[] args)
        {
            var certPath = args[1];
            var certPassword = args[2];
            var path = args.Last();

            resultSets.Add(UploadGardemexInvoice(path, certPath, certPassword));
        }

        private ResultSet UploadGardemexInvoice(string path, string certPath, string certPassword)
        {
            try
            {
                var gardemexInvoice = LoadXmlFile(path);
                var config = FisExtractor.Extract(gardemexInvoice);

                // In check mode the method stops after extraction, so the input is validated
                // without writing or uploading anything.
                if (!SystemSettings.CheckMode)
                {
                    const string fisInvoice = "Gardemex.Tools.Billing.Factoring.Fis.Engine.Resources.Xml.FisInvoice.xml";
                    var resolver = new FisInvoiceResolver(fisInvoice);

                    config.Bind(resolver);
                    // Empty elements are removed before signing because an enveloped signature
                    // covers the document, and any later change to the text would invalidate it.
                    var xmlInvoiceText = Generate(resolver);
                    xmlInvoiceText = RemoveEmptyTags(xmlInvoiceText);
                    xmlInvoiceText = SignXml(xmlInvoiceText, certPath, certPassword);
                    // The file is written before the upload, so a copy exists even when the upload
                    // fails.
                    WriteToFile(path, config, xmlInvoiceText);
                    UploadToServer(xmlInvoiceText, config.FisMode);
                }

                return new ResultSet(path);
            }
            catch (BillingException ex)
            {
                return new ResultSet(path) { Exception = ex };
            }
            catch (Exception ex)
            {
                // Non-billing exceptions are wrapped in UnknownException, so callers only see
                // billing exception types on the result.
                return new ResultSet(path) { Exception = new UnknownException(ex.Message, ex) };
            }
        }

        private static string RemoveEmptyTags(string xmlInvoiceText)
        {
            var doc = XDocument.Parse(xmlInvoiceText);
            // Value joins all descendant text, so a parent whose children are all blank is removed
            // together with them, as is an element that has only attributes.
            doc.Descendants().Where(e => e.IsEmpty || string.IsNullOrWhiteSpace(e.Value)).Remove();

            return doc.ToString(SaveOptions.DisableFormatting);
        }

        private static string SignXml(string xmlInvoiceText, string certPath, string certPassword)
        {
            var signGenerator = new EnvelopedXmlSignGenerator(new CertManager(certPath, certPassword));
            var xmlDoc = new XmlDocument();

            xmlDoc.LoadXml(xmlInvoiceText);

            return signGenerator.SignXml(xmlDoc);
        }

        private static void WriteToFile(string xmlInputPath, FisConfig config, string xmlInvoiceText)
        {
            var path = Path.GetDirectoryName(xmlInputPath);
            // For example, input C:\in\bill.xml with sender S1 and document D7 gives
            // C:\in\Factoring+\<today> FIS S1 D7.xml for the readable copy and "... (upload).xml"
            // for the exact signed text that is sent.
            var fileName = $@"{DateTime.Now.ToString("yyyy-MM-dd")} FIS {config.FisSenderID} {config.DocumentID}";
            fileName = Path.Combine(path, "Factoring+", fileName);

            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xmlInvoiceText);
            FileManager.Write(fileName + ".xml", xmlDoc.Beautify(), UTF8);
            FileManager.Write(fileName + " (upload).xml", xmlInvoiceText, UTF8);
        }

        private static void UploadToServer(string xmlInvoiceText, string mode)
        {
            var client = new FisClient();
            var response = "";

            try
            {
                response = client.Upload(xmlInvoiceText, mode);
            }
            catch (Exception ex)
            {
                throw new NetworkException(ex.Message, NetworkMsg.Get());
            }

            // The server can return this .NET null-reference message as plain text instead of XML;
            // it is mapped to a transaction-not-validated error.
            if (response == "Object reference not set to an instance of an object.")
            {
                throw new NetworkException("The FIS server crashed and did not accept the transaction.",
                    TransactionNotValidatedMsg.Get());
            }

            var xml = XDocument.Parse(response);
            // ReasonCode "0" means the server accepted the delivery; any other code becomes a
            // LogicalErrorException. A response that is not XML makes Parse throw, and the caller
            // wraps that exception.
            var errorCode = BaseExtractor.GetValue(xml, "Envelope/Response/ReasonCode");
            if (errorCode != "0")
            {
                throw new LogicalErrorException(errorCode);
            }
        }
    }
}

/*
 * Turns Gardemex invoice XML files into Paynet invoices and uploads them. Execute takes the
 * web-service user and password from args[1] and args[2] and treats every later argument as an
 * input path, producing one ResultSet per path. For each path, UploadGardemexInvoice loads the XML
 * and a PDF named path + ".pdf" and extracts a PaynetConfig. It then renders the embedded template
 * through PaynetInvoiceResolver, saves the result beside the input and uploads it. Failures are
 * caught per file and stored in its ResultSet, so one bad file does not stop the others.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Gardemex.Tools.Billing.Shared;
using Gardemex.Tools.Billing.Shared.Core;
using Gardemex.Tools.Billing.Shared.Exception;
using Gardemex.Tools.Billing.Shared.Messages;
using Gardemex.Tools.Billing.Shared.Xml;

namespace Gardemex.Tools.Billing.Paynet.Engine
{
    public class PaynetEngine : ServiceEngine
    {
        public PaynetEngine(IWaitForm form)
            : base(form)
        {
        }

        public override void Execute(string[] args)
        {
            string wsUser = args[1];
            string wsPassword = args[2];
            string[] paths = args.Skip(3).ToArray();

            foreach (string path in paths)
            {
                this.resultSets.Add(UploadGardemexInvoice(path, wsUser, wsPassword));
            }
        }


        ResultSet UploadGardemexInvoice(string path, string wsUser, string wsPassword)
        {
            // Dummy mode is decided per input directory and skips all real processing for that
            // file.
            if (DummyMode.IsModeActive(Path.GetDirectoryName(path)))
                return DummyMode.RunMode(path);

            try
            {
                XDocument xml = LoadXmlFile(path);

                // A missing PDF becomes an empty array here, which PaynetExtractor.Extract then
                // rejects.
                byte[] attachment = LoadPdf(path + ".pdf");

                PaynetConfig config = PaynetExtractor.Extract(xml, attachment);

                // In check mode the file is only loaded and extracted, which still validates it,
                // but nothing is generated, written or uploaded.
                if (!SystemSettings.CheckMode)
                {
                    PaynetInvoiceResolver resolver = new PaynetInvoiceResolver("Gardemex.Tools.Billing.Paynet.Engine.Resources.Xml.Paynet_Invoice.xml");
                    config.Bind(resolver);

                    string xmlInvoiceText = InvoiceProducer.Generate(resolver);

                    // The local copy is written before the upload, so it exists even when the
                    // upload fails.
                    WriteToFile(path, config, xmlInvoiceText);
                    UploadToServer(path, xmlInvoiceText, config, wsUser, wsPassword);
                }

                return new ResultSet(path);
            }
            catch (BillingException ex)
            {
                return new ResultSet(path) { Exception = ex };
            }
            catch (System.Exception ex)
            {
                return new ResultSet(path) { Exception = new UnknownException(ex.Message, ex) };
            }
        }

        void WriteToFile(string xmlInputPath, PaynetConfig config, string xmlInvoiceText)
        {
            string directory = Path.GetDirectoryName(xmlInputPath);
            // For DocumentID 4711 the name is the current date as yyyy-MM-dd followed by " Paynet
            // 4711.xml", placed in a Paynet subfolder of the input directory.
            string fileName = string.Format("{0} Paynet {1}.xml", DateTime.Now.ToString("yyyy-MM-dd"), config.DocumentID);

            string path = Path.Combine(directory, "Paynet", fileName);
            FileManager.Write(path, xmlInvoiceText, System.Text.Encoding.UTF8);
        }

        void UploadToServer(string path, string xmlInvoiceText, PaynetConfig config, string wsUser, string wsPassword)
        {
            string shipmentID = "";
            var paynet = new PaynetClient(config)
            {
                UserName = wsUser,
                Password = wsPassword
            };

            try
            {
                shipmentID = paynet.Upload(xmlInvoiceText);
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                // The fault detail text is matched for leading digits followed by "ur"; those
                // digits select the user message.
                Match m = ErrorPattern.Match(ex.Detail.InnerText);

                if (m.Success)
                    switch (m.Groups[1].Value)
                    {
                        // Code 2150 maps to not authorized, 2100 and 2300 to unknown user, and any
                        // other code or no match to a general network message.
                        case "2150":
                            throw new NetworkException(ex.Detail.InnerText, UserMessages.UserNotAuthorizedMsg.Get());
                        case "2100":
                        case "2300":
                            throw new NetworkException(ex.Detail.InnerText, UserMessages.UnknownUserMsg.Get());
                        default:
                            throw new NetworkException(ex.Detail.InnerText, UserMessages.NetworkMsg.Get());
                    }
                else
                    throw new NetworkException(ex.Detail.InnerText, UserMessages.NetworkMsg.Get());
            }
            catch (System.Exception ex)
            {
                // A NetworkException thrown in the SoapException clause is not caught here, since
                // a catch clause never handles exceptions thrown in a sibling clause; only other
                // failures are wrapped.
                throw new UnknownException(ex.Message, ex);
            }

            Logger.WriteLine(path, string.Format("Shipment ID = {0}", shipmentID));
        }

        static byte[] LoadPdf(string path)
        {
            if (File.Exists(path))
                return File.ReadAllBytes(path);
            else
                return new byte[0];
        }

        readonly static Regex ErrorPattern = new Regex("^([0-9]+)ur");
    }
}

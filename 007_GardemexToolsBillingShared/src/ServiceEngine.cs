/*
 * Base for services. A subclass implements Execute and adds one ResultSet per processed file to
 * resultSets. The caller then runs ReportResults, which writes each result's log in the order the
 * results were added. LoadXmlFile reads a file's XML and turns each failure into a billing
 * exception.
 */
using Gardemex.Tools.Billing.Shared.Exception;
using static Gardemex.Tools.Billing.Shared.Messages.UserMessages;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.XPath;
using Gardemex.Tools.Billing.Shared.Core;
using System.Xml;

namespace Gardemex.Tools.Billing.Shared
{
    public abstract class ServiceEngine
    {
        protected readonly IWaitForm form;
        protected readonly List<ResultSet> resultSets;

        public abstract void Execute(string[] args);

        public ServiceEngine(IWaitForm form)
        {
            this.form = form;
            resultSets = new List<ResultSet>();
        }

        public void ReportResults()
        {
            foreach (var r in resultSets)
            {
                r.Report();
            }
        }

        protected static XDocument LoadXmlFile(string path)
        {
            string content = FileManager.Read(path + ".xml", null);

            if (string.IsNullOrEmpty(content))
            {
                throw new FileManagerException(path + " could not be found", FileManagerMsg.Get(path));
            }
            
            // One Envelope root lets content with several top-level elements parse, and gives
            // BaseExtractor's Envelope/Body/... paths their starting element.
            content = string.Format("<Envelope>{0}</Envelope>", content);

            try
            {
                return XDocument.Parse(content, LoadOptions.None);
            }
            catch (XmlException e)
            {
                throw new ProcessingException("The xml file could not be parsed" + Environment.NewLine + e.Message, XmlParsingMsg.Get(null));
            }
            catch (System.Exception e)
            {
                // Reached only for non-XML failures, because the XmlException clause above catches
                // first.
                throw new UnknownException(e.Message, e);
            }
        }
    }
}

/*
 * Reads a Paynet reply file and reduces it to a PaynetShipmentStatus. Two reply formats are
 * understood, and CONTRL is tried first. In a CONTRL document the Action-Code gives the status; in
 * a CONFIRMATION document the MESSAGE-STATUS Status-Code does. In both, only the exact value "OK"
 * counts as Ok, and missing error or reference elements leave the matching fields null through
 * ToValue.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Gardemex.Tools.Billing.Paynet.Engine
{
    public enum PaynetStatus
    {
        Ok = 0,
        NotOk = 1
    }

    /// <summary>
    /// Result record shared by both reply formats; ErrorCode, ErrorText and ErrorPos stay null when
    /// the reply has no ERROR-INFO.
    /// </summary>
    public class PaynetShipmentStatus
    {
        public PaynetStatus StatusCode { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorText { get; set; }
        public string ErrorPos { get; set; }
        public string ShipmentID { get; set; }
        public string DocumentID { get; set; }
    }

    static public class PaynetManager
    {
        static public PaynetShipmentStatus GetShipmentStatus(string path)
        {
            // The shipment ID comes from the file name; for example, "A1.Shipment.xml" gives
            // "A1.Shipment" and then "A1".
            string shipmentId = Path.GetFileNameWithoutExtension(path).Replace(".Shipment", "");
            XDocument xml = XDocument.Load(path);

            return GetShipmentStatus(shipmentId, xml);
        }

        static public PaynetShipmentStatus GetShipmentStatus(string shipmentID, XDocument xml)
        {
            if (xml.XPathSelectElement("XML-FSCM-CONTRL-2003A/CONTRL") != null)
            {
                string actionCode = xml.XPathSelectElement("XML-FSCM-CONTRL-2003A/CONTRL").Attribute("Action-Code").Value;
                string documentId = xml.XPathSelectElement("XML-FSCM-CONTRL-2003A/CONTRL/IC-Ref").ToValue();

                string code = xml.XPathSelectElement("XML-FSCM-CONTRL-2003A/CONTRL/ERROR-INFO/Error-Code").ToValue();
                string text = xml.XPathSelectElement("XML-FSCM-CONTRL-2003A/CONTRL/ERROR-INFO/Error-Text").ToValue();
                string pos = xml.XPathSelectElement("XML-FSCM-CONTRL-2003A/CONTRL/ERROR-INFO/POSITION").ToValue();

                return new PaynetShipmentStatus()
                {
                    StatusCode = actionCode == "OK" ? PaynetStatus.Ok : PaynetStatus.NotOk,
                    DocumentID = documentId,
                    ErrorCode = code,
                    ErrorText = text,
                    ErrorPos = pos,
                    ShipmentID = shipmentID,
                };
            }

            XElement statusElement = xml.XPathSelectElement("XML-FSCM-CONFIRMATION-2003A/CONFIRMATION/CONFIRMATION-STATUS");

            if (statusElement != null)
            {
                // Paths here are relative to CONFIRMATION-STATUS, unlike the CONTRL branch, which
                // queries from the document root.
                string actionCode = statusElement.XPathSelectElement("MESSAGE-STATUS").Attribute("Status-Code").Value;
                string documentId = statusElement.XPathSelectElement("ORIGINAL-MESSAGE/IC-Ref").ToValue();

                string code = statusElement.XPathSelectElement("MESSAGE-STATUS/ERROR-INFO/Error-Code").ToValue();
                string text = statusElement.XPathSelectElement("MESSAGE-STATUS/ERROR-INFO/Error-Text").ToValue();
                string pos = statusElement.XPathSelectElement("MESSAGE-STATUS/ERROR-INFO/POSITION").ToValue();

                return new PaynetShipmentStatus()
                {
                    StatusCode = actionCode == "OK" ? PaynetStatus.Ok : PaynetStatus.NotOk,
                    DocumentID = documentId,
                    ErrorCode = code,
                    ErrorText = text,
                    ErrorPos = pos,
                    ShipmentID = shipmentID,
                };
            }


            // Neither known root path matched, so the reply cannot be mapped to a status.
            throw new InvalidOperationException("Cannot interpret shipment");
        }

        /// <summary>
        /// Returns Value or null, letting absent optional elements map to null instead of throwing.
        /// </summary>
        static public string ToValue(this XElement xml)
        {
            if (xml == null)
                return null;

            return xml.Value;
        }
    }
}

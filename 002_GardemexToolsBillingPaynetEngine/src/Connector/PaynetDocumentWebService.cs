/*
 * Wraps four SOAP operations of a document exchange service: takeShipment uploads document bytes
 * and returns a ShipmentID, and getShipmentList returns shipments for the requested states.
 * getShipmentContent and confirmShipmentReceipt each take one ShipmentID, so IDs from the first
 * two feed the last two. Every request carries an Authorization element, and all types share the
 * Namespace constant. No Url is assigned here, so callers set it before the first call.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Gardemex.Tools.Billing.Paynet.Connector
{
    /// <summary>
    /// SOAP client for the document web service. Each operation takes one message, which is sent
    /// as the element of the SOAP body (document literal, bare).
    /// </summary>
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "DWSBinding", Namespace = PaynetDocumentWebService.Namespace)]
    public class PaynetDocumentWebService : SoapHttpClientProtocol
    {
        /// <summary>
        /// Used by the binding, by every method's request and reply elements and by every XmlType
        /// below, so changing it renames every element on the wire at once.
        /// </summary>
        public const string Namespace = "http://www.paynet.ch/DWS";

        /// <summary>
        /// The first argument is the SOAPAction. Bare style makes the parameter itself the body
        /// element, named ShipmentDeliveryMsg by its XmlElement attribute, instead of wrapping it
        /// in an element named after the operation.
        /// </summary>
        [SoapDocumentMethod("takeShipment", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement(Namespace = Namespace)]
        public ShipmentDeliveryMsgReply takeShipment([XmlElement("ShipmentDeliveryMsg", Namespace = Namespace)] ShipmentDeliveryMsg ShipmentDeliveryMsg)
        {
            // Invoke serializes the argument array, posts it and returns the reply parts; with a
            // Bare reply the only part, at index 0, is the reply message. A SOAP fault comes back
            // as a SoapException thrown from Invoke.
            var results = Invoke("takeShipment", new object[] { ShipmentDeliveryMsg });
            return ((ShipmentDeliveryMsgReply) results[0]);
        }

        [SoapDocumentMethod("getShipmentList", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement(Namespace = Namespace)]
        public ShipmentListMsgReply getShipmentList([XmlElement("ShipmentListMsg", Namespace = Namespace)] ShipmentListMsg ShipmentListMsg)
        {
            var results = Invoke("getShipmentList", new object[] { ShipmentListMsg });
            return ((ShipmentListMsgReply) results[0]);
        }

        [SoapDocumentMethod("getShipmentContent", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement(Namespace = Namespace)]
        public ShipmentContentMsgReply getShipmentContent([XmlElement("ShipmentContentMsg", Namespace = Namespace)] ShipmentContentMsg ShipmentContentMsg)
        {
            var results = Invoke("getShipmentContent", new object[] { ShipmentContentMsg });
            return ((ShipmentContentMsgReply) results[0]);
        }

        [SoapDocumentMethod("confirmShipmentReceipt", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement(Namespace = Namespace)]
        public ShipmentConfirmationMsgReply confirmShipmentReceipt([XmlElement("ShipmentConfirmationMsg", Namespace = Namespace)] ShipmentConfirmationMsg ShipmentConfirmationMsg)
        {
            var results = Invoke("confirmShipmentReceipt", new object[] { ShipmentConfirmationMsg });
            return ((ShipmentConfirmationMsgReply) results[0]);
        }
    }

    [Serializable]
    [XmlType(Namespace = PaynetDocumentWebService.Namespace)]
    public class Authorization
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// Document bytes, written as base64 text with the encoding of the document as attribute.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = PaynetDocumentWebService.Namespace)]
    public class Content
    {
        [XmlAttribute]
        public string encoding { get; set; }

        /// <summary>
        /// The bytes become the base64 text of the Content element itself, next to the encoding
        /// attribute: the bytes 0x41 0x42 0x43 are written as QUJD.
        /// </summary>
        [XmlText(DataType = "base64Binary")]
        public byte[] Value { get; set; }
    }

    /// <summary>
    /// Values are serialized by member name, so renaming a member changes the text on the wire, and
    /// a reply holding any other text fails to deserialize.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = PaynetDocumentWebService.Namespace)]
    public enum ShipmentState
    {
        checkedIn,
        downloaded,
        confirmed,
    }

    [Serializable]
    [XmlType(Namespace = PaynetDocumentWebService.Namespace)]
    public class Shipment
    {
        public string ShipmentID { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = PaynetDocumentWebService.Namespace)]
    public class ShipmentDeliveryMsg
    {
        public Authorization Authorization { get; set; }
        public Content Content { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = PaynetDocumentWebService.Namespace)]
    public class ShipmentDeliveryMsgReply
    {
        public string ShipmentID { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = PaynetDocumentWebService.Namespace)]
    public class ShipmentListMsg
    {
        public Authorization Authorization { get; set; }

        /// <summary>
        /// Without a wrapper element each item is its own element: { checkedIn, confirmed } is
        /// written as two sibling ShipmentState elements, and a null array writes none.
        /// </summary>
        [XmlElement("ShipmentState")]
        public ShipmentState[] ShipmentStates { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = PaynetDocumentWebService.Namespace)]
    public class ShipmentListMsgReply
    {
        /// <summary>
        /// Stays null when the reply has no Shipment element, so the getter substitutes an empty
        /// array, newly allocated on each such read.
        /// </summary>
        private Shipment[] shipment;

        /// <summary>
        /// Empty, not null, when the answer holds no Shipment.
        /// </summary>
        [XmlElement("Shipment")]
        public Shipment[] Shipment
        {
            get { return shipment ?? new Shipment[0]; }
            set { shipment = value; }
        }
    }

    [Serializable]
    [XmlType(Namespace = PaynetDocumentWebService.Namespace)]
    public class ShipmentContentMsg
    {
        public Authorization Authorization { get; set; }
        public string ShipmentID { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = PaynetDocumentWebService.Namespace)]
    public class ShipmentContentMsgReply
    {
        public Content Content { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = PaynetDocumentWebService.Namespace)]
    public class ShipmentConfirmationMsg
    {
        public Authorization Authorization { get; set; }
        public string ShipmentID { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = PaynetDocumentWebService.Namespace)]
    public class ShipmentConfirmationMsgReply
    {
        public string ShipmentID { get; set; }
    }
}

/*
 * Talks to the Paynet document web service over SOAP. It uploads an invoice, lists ready
 * shipments, downloads a shipment's content and confirms its receipt. Each public call builds a
 * fresh proxy in GetWebService and disposes it when the call ends, so no connection state is
 * shared between calls. Every request carries an Authorization built from UserName and Password,
 * which must both be set before the first call. A user name starting with "TEST:" routes the call
 * to the test endpoint, and that prefix is stripped before the name is sent.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Gardemex.Tools.Billing.Paynet.Connector;
using System.Text;
using Gardemex.Tools.Billing.Shared.Network;
using System.Linq;

namespace Gardemex.Tools.Billing.Paynet.Engine
{
    public class PaynetClient : ServiceWebClient
    {
        readonly PaynetConfig Config;

        public PaynetClient(PaynetConfig config)
        {
            this.Config = config;
        }

        public override string Upload(string data)
        {
            // Returns the ShipmentID the service assigns to the uploaded document.
            using (PaynetDocumentWebService paynet = GetWebService())
                return paynet.takeShipment(CreateUploadMessage(data)).ShipmentID;
        }

        public IEnumerable<String> GetReadyList()
        {
            using (PaynetDocumentWebService paynet = GetWebService())
            {
                ShipmentListMsgReply reply = paynet.getShipmentList(CreateListMessage());

                if (reply == null)
                    return new string[0];
				
                // Select is lazy, but it runs over reply data already held in memory, so
                // enumerating it after the proxy is disposed still works.
                return reply.Shipment.Select(x => x.ShipmentID);
            }
        }

        public byte[] Download(string shipmentID)
        {
            using (PaynetDocumentWebService paynet = GetWebService())
            {
                ShipmentContentMsgReply reply = paynet.getShipmentContent(CreateDownloadMessage(shipmentID));
                // A null reply yields null rather than an empty array, so callers must tell the
                // two apart.
                if (reply == null)
                    return null;

                return reply.Content.Value;
            }
        }

        public void ConfirmDownload(string shipmentID)
        {
            using (PaynetDocumentWebService paynet = GetWebService())
            {
                paynet.confirmShipmentReceipt(CreateDownloadConfirmationMessage(shipmentID));
            }
        }

        ShipmentDeliveryMsg CreateUploadMessage(string data)
        {
            return new ShipmentDeliveryMsg()
            {
                Authorization = GetAuthorization(),
                Content = new Content()
                {
                    encoding = "UTF-8",
                    Value = Encoding.UTF8.GetBytes(data)
                }
            };
        }

        ShipmentListMsg CreateListMessage()
        {
            ShipmentListMsg list = new ShipmentListMsg();

            list.Authorization = GetAuthorization();
            // Only shipments in the downloaded or checkedIn state are listed.
            list.ShipmentStates = new ShipmentState[] { ShipmentState.downloaded, ShipmentState.checkedIn };

            return list;
        }

        ShipmentContentMsg CreateDownloadMessage(string shipmentID)
        {
            return new ShipmentContentMsg()
            {
                Authorization = GetAuthorization(),
                ShipmentID = shipmentID,
            };
        }

        ShipmentConfirmationMsg CreateDownloadConfirmationMessage(string shipmentID)
        {
            return new ShipmentConfirmationMsg()
            {
                Authorization = GetAuthorization(),
                ShipmentID = shipmentID,
            };
        }

        public string CleanUserName
        {
            get
            {
                string user = UserName;
                // For example "TEST:user1" becomes "user1"; the 5 removed characters are the
                // prefix length.
                if (user != null && user.StartsWith("TEST:"))
                {
                    user = user.Substring(5);
                }
                return user;
            }
        }

        PaynetDocumentWebService GetWebService()
        {
            // Uses the raw UserName, prefix included, to choose the endpoint, so UserName must be
            // set before any service call.
            string url = UserName.StartsWith("TEST:") ? TestUrl : ProductionUrl;
            var service = new PaynetDocumentWebService();
            service.Url = url;

            return service;
        }

        // Settings read once, before the first proxy is made: under Mono that proxy replaces the
        // configuration by System.Web's in a process without an entry assembly (a test host).
        static readonly string TestUrl = ConfigurationManager.AppSettings["PaynetTestUrl"] ?? "https://dws-test.paynet.ch/DWS/DWS";
        static readonly string ProductionUrl = ConfigurationManager.AppSettings["PaynetProductionUrl"] ?? "https://dws.paynet.ch/DWS/DWS";

        Authorization GetAuthorization()
        {
            // CleanUserName, not UserName, is sent, so the TEST: prefix never reaches the service.
            return new Authorization() { UserName = CleanUserName, Password = Password };
        }

        public string UserName { get; set; }
        public string Password { get; set; }
    }
}

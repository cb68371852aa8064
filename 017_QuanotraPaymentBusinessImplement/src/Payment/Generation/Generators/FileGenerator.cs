/*
 * Builds the complete credit transfer initiation XML document from payments already grouped into
 * orders. GenerateFile refuses an empty set of groups, then GenerateXDocument asks HeaderGenerator
 * for the group header and the file identification, and GenerateXmlOrders asks OrderGenerator for
 * one PmtInf element per group. The header identification and the map from order identification to
 * transaction identifications are passed to the definition factory. The resulting definition and
 * document are wrapped in a PaymentFile. Salary, batch booking and advice mode options are
 * resolved once here and applied to every order.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Business.Exceptions;
using Quanotra.Payment.Business.Implementation.Utils;
using Quanotra.Payment.Business.Payment.Generation;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Payment.Factories;
using Quanotra.Payment.Storage.Log;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using static Quanotra.Payment.Business.Implementation.Payment.Generation.XmlExtensions;

namespace Quanotra.Payment.Business.Implementation.Payment.Generation.Generators
{
    static internal class FileGenerator
    {
        public static PaymentFile GenerateFile(this IEnumerable<IGrouping<PaymentOrderKey, IAtomicPayment>> paymentOrders, IUserConfig config, Guid paymentFileId, IOrderGenerationOptions generationOptions)
        {
            InterfaceProvider.Provide<ILogger>()
                             .WriteLine(config, "Business::Generation - Starting xml file generation");

            // This guard must run before header generation, because HeaderGenerator reads the
            // first group to build the initiating party and would otherwise fail.
            if (paymentOrders.Count() == 0)
            {
                throw new PaymentGenerationException("Cannot generate a file if no payment order is given", PaymentGenerationException.Errors.MissingPaymentOrders, null);
            }
        
            var paymentFileContent = paymentOrders.GenerateXDocument(config, paymentFileId, generationOptions);

            // The file is identified by the definition the factory built, so its Identification
            // comes from the header identification passed to Create.
            return new PaymentFile(paymentFileContent.Item1.Identification, paymentFileContent.Item2, paymentFileContent.Item1);
        }

        /// <summary>
        /// The header is generated before the orders, and its Item1 is the identification that is
        /// handed on to the definition factory and written to the log.
        /// </summary>
        private static Tuple<IPaymentFileDefinition, XDocument> GenerateXDocument(this IEnumerable<IGrouping<PaymentOrderKey, IAtomicPayment>> paymentOrders, IUserConfig config, Guid paymentFileId, IOrderGenerationOptions generationOptions)
        {
            var headerContent    = paymentOrders.GenerateXmlHeader(config, paymentFileId);
            var ordersContent    = paymentOrders.GenerateXmlOrders(config, generationOptions);
            var fileDefiniton    = InterfaceProvider.Provide<IPaymentFileDefinitionFactory>().Create(headerContent.Item1, ordersContent.Item1);
            // The header element is placed before the orders inside CstmrCdtTrfInitn, so GrpHdr
            // always comes first, followed by the PmtInf elements in group order.
            var paymentFile      = new XDocument(GetXElement("Document", GetXsiAttribute(), GetSchemaLocationAttribute(), GetXElement("CstmrCdtTrfInitn", headerContent.Item2, ordersContent.Item2)));

            InterfaceProvider.Provide<ILogger>()
                             .WriteLine(config, $"Business::Generation - Message identification is {headerContent.Item1}");

            return new Tuple<IPaymentFileDefinition, XDocument>(fileDefiniton, paymentFile);
        }

        private static Tuple<Dictionary<string, IEnumerable<string>>, IEnumerable<XElement>> GenerateXmlOrders(this IEnumerable<IGrouping<PaymentOrderKey, IAtomicPayment>> paymentOrders, IUserConfig config, IOrderGenerationOptions generationOptions)
        {
            // Each key is the identification GenerateXmlOrder creates for one order from a new
            // GUID. Each value is the list of transaction identifications belonging to that order.
            var orderValues = new Dictionary<string, IEnumerable<string>>();
            var orderContent = new List<XElement>();
            // A null IsSalary counts as false. Salary also forces batch booking on, so for salary
            // files BatchBooking is ignored even when it is set to false.
            var isSalary      = generationOptions.IsSalary != null && generationOptions.IsSalary.Value;
            var batchBooking = isSalary || (generationOptions.BatchBooking != null && generationOptions.BatchBooking.Value);
            // Salary forces CollectiveAdviceWithNoDetails; otherwise the given mode is used, and
            // SingleAdvice is the fallback when none is given.
            var adviceMode   = isSalary ? AdviceModes.CollectiveAdviceWithNoDetails : generationOptions.AdviceMode != null ? generationOptions.AdviceMode.Value : AdviceModes.SingleAdvice;

            foreach (var paymentOrder in paymentOrders)
            {
                var paymentOrderValues = paymentOrder.GenerateXmlOrder(config, isSalary, batchBooking, adviceMode);

                // Dictionary.Add throws on a duplicate key. The keys here are fresh GUID-based
                // identifications, one per group, so in practice each key is distinct.
                orderValues.Add(paymentOrderValues.Item1, paymentOrderValues.Item2);
                orderContent.Add(paymentOrderValues.Item3);
            }

            return new Tuple<Dictionary<string, IEnumerable<string>>, IEnumerable<XElement>>(orderValues, orderContent);
        }
    }
}

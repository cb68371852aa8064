/*
 * Builds one PmtInf element for each group of payments that share a debtor, execution date,
 * currency, method, local instrument and service level. GenerateXmlOrder creates a fresh GUID
 * identification for the order and gets the transaction elements from TransactionGenerator. It
 * then assembles the order-level fields from the group key and returns the bare identification,
 * the transaction identifications and the element. The private Generate overloads build the debtor
 * account and debtor agent blocks and return null when that part of the key is null.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Business.Exceptions;
using Quanotra.Payment.Business.Implementation.Utils;
using Quanotra.Payment.Business.Payment;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Storage.Log;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using static Quanotra.Payment.Business.Implementation.Payment.Generation.XmlExtensions;

namespace Quanotra.Payment.Business.Implementation.Payment.Generation.Generators
{
    static internal class OrderGenerator
    {
        public static Tuple<string, IEnumerable<string>, XElement> GenerateXmlOrder(this IGrouping<PaymentOrderKey, IAtomicPayment> paymentOrder, IUserConfig config, bool isSalary, bool batchBooking, AdviceModes adviceMode)
        {
            InterfaceProvider.Provide<ILogger>()
                             .WriteLine(config, $"Business::Generation - Starting payment order generation");

            // The group is rejected before any identification is created, so an empty order never
            // produces a PmtInf. A group produced by GroupBy always has at least one member.
            if (paymentOrder.Count() == 0)
            {
                throw new PaymentGenerationException("Cannot generate an order if no payment is given", PaymentGenerationException.Errors.MissingPayments, null);
            }

            // The identification is random on every call, so generating the same payments twice
            // gives different PmtInfId values.
            var identification    = GenerateIdentification();
            var xmlIdentification = GenerateOrderIdentification(identification);
            // GenerateXmlTransactions is an iterator, so the two Selects below each run it again.
            // The identifications match between runs because they come directly from
            // payment.Identification.
            var transactions      = paymentOrder.GenerateXmlTransactions(config);
            // The arguments are listed in PmtInf element order. The execution date uses .Value and
            // is written as year-month-day with literal hyphens in invariant culture.
            var order             = GetXElement("PmtInf",
                                                       GetXElement("PmtInfId", xmlIdentification),
                                                       GetXElement("PmtMtd", paymentOrder.Key.PaymentMethod),
                                                       GetXElement("BtchBookg", batchBooking),
                                                       paymentOrder.GeneratePaymentTypeInfo(config, isSalary),
                                                       GetXElement("ReqdExctnDt", paymentOrder.Key.RequestedExecutionDate.Value.ToString("yyyy'-'MM'-'dd", CultureInfo.InvariantCulture)),
                                                       GetXElement("Dbtr", GetXElement("Nm", paymentOrder.Key.Debtor.Name)),
                                                       paymentOrder.Key.Debtor.Account.Generate(config, adviceMode),
                                                       paymentOrder.Key.Debtor.FinancialInstitution.Generate(config),
                                                       transactions.Select(t => t.Item2));

            // The bare identification is returned without the "PMT" prefix that appears in
            // PmtInfId. FileGenerator uses it as the dictionary key.
            return new Tuple<string, IEnumerable<string>, XElement>(identification, transactions.Select(t => t.Item1), order);
        }

        /// <summary>
        /// Cpp is passed as a Cd, and any other local instrument as a Prtry. The unused slot
        /// receives null, so at most one of the two carries a value. CtgyPurp gets the code SALA
        /// only when isSalary is true.
        /// </summary>
        private static XElement GeneratePaymentTypeInfo(this IGrouping<PaymentOrderKey, IAtomicPayment> paymentOrder, IUserConfig config, bool isSalary)
        {
            return GetXElement("PmtTpInf",
                               GetXElement("SvcLvl", GetXElement("Cd", paymentOrder.Key.ServiceLevel)),
                               GetXElement("LclInstrm",
                                           GetXElement("Cd", paymentOrder.Key.LocalInstrument == LocalInstruments.Cpp ? paymentOrder.Key.LocalInstrument : null),
                                           GetXElement("Prtry", paymentOrder.Key.LocalInstrument != LocalInstruments.Cpp ? paymentOrder.Key.LocalInstrument : null)),
                               GetXElement("CtgyPurp", GetXElement("Cd", isSalary ? "SALA" : null)));
        }

        /// <summary>
        /// Both the IBAN and the account number are supplied. The advice mode is passed as a
        /// proprietary account type through Convert, and for salary files it arrives already forced
        /// to CollectiveAdviceWithNoDetails.
        /// </summary>
        private static XElement Generate(this IAccount debtorAccount, IUserConfig config, AdviceModes adviceMode)
        {
            if (debtorAccount != null)
            {
                return GetXElement("DbtrAcct",
                                   GetXElement("Id",
                                               GetXElement("IBAN", debtorAccount.Iban),
                                               GetXElement("Othr", GetXElement("Id", debtorAccount.Number))),
                                  GetXElement("Tp", GetXElement("Prtry", adviceMode.Convert())));
            }

            return null;
        }


        /// <summary>
        /// The BIC and the clearing system member data are taken together from the debtor's
        /// institution. A null institution yields null.
        /// </summary>
        private static XElement Generate(this IFinancialInstitution debtorAgent, IUserConfig config)
        {
            if(debtorAgent != null)
            {
                return GetXElement("DbtrAgt",
                                   GetXElement("FinInstnId",
                                               GetXElement("BIC", debtorAgent.Bic),
                                               GetXElement("ClrSysMmbId", 
                                                           GetXElement("ClrSysId",
                                                                       GetXElement("Cd", debtorAgent.BankCodeType)),
                                                                       GetXElement("MmbId", debtorAgent.BankCode))));
            }

            return null;
        }

        /// <summary>
        /// For example, an identification of 32 hex digits becomes a 35-character PmtInfId
        /// beginning with "PMT".
        /// </summary>
        private static string GenerateOrderIdentification(string orderIdentification)
        {
            return $"PMT{orderIdentification}";
        }

        private static string GenerateIdentification()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}

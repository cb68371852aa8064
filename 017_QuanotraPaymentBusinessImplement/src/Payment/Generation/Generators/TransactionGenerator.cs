/*
 * Builds the CdtTrfTxInf elements for the payments of one order, together with each payment's
 * identification. GenerateXmlTransactions is a lazy iterator, so every enumeration rebuilds the
 * elements and logs them again. Each transaction carries instruction and end-to-end
 * identifications derived from the payment identification, then the amount with its currency, the
 * charge bearer, the creditor block and the remittance block. The private Generate overloads are
 * chosen by receiver type: creditor, account, agent, address and remittance. Each one returns null
 * when its receiver is null.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Business.Implementation.Utils;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Storage.Log;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using static Quanotra.Payment.Business.Implementation.Payment.Generation.XmlExtensions;

namespace Quanotra.Payment.Business.Implementation.Payment.Generation.Generators
{
    static internal class TransactionGenerator
    {
        /// <summary>
        /// Nothing runs until the caller enumerates the sequence. Each pass yields one tuple per
        /// payment, in the group's order, pairing the raw Identification with its element.
        /// </summary>
        public static IEnumerable<Tuple<string, XElement>> GenerateXmlTransactions(this IGrouping<PaymentOrderKey, IAtomicPayment> paymentOrder, IUserConfig config)
        {
            foreach (var payment in paymentOrder)
            {
                yield return new Tuple<string, XElement>(payment.Identification,  payment.GenerateXmlTransaction(config));
            }
        }

        private static string GenerateInstructionIdentification(string transactionIdentification)
        {
            return $"INS{transactionIdentification}";
        }

        /// <summary>
        /// The same Identification is used twice: with an "INS" prefix as InstrId and unchanged as
        /// EndToEndId. Amount uses .Value and keeps the decimal's scale, so 1234.50 is written as
        /// "1234.50".
        /// </summary>
        private static XElement GenerateXmlTransaction(this IAtomicPayment payment, IUserConfig config)
        {
            InterfaceProvider.Provide<ILogger>()
                             .WriteLine(config, $"Business::Generation - Starting generation of transaction with id {payment.Identification}");

            return GetXElement("CdtTrfTxInf",
                                 GetXElement("PmtId", GetXElement("InstrId", GenerateInstructionIdentification(payment.Identification)),
                                                      GetXElement("EndToEndId", payment.Identification)),
                                 GetXElement("Amt", GetXElement("InstdAmt", new XAttribute("Ccy", payment.Currency), payment.Amount.Value.ToString(CultureInfo.InvariantCulture))),
                                 GetXElement("ChrgBr", payment.ChargeBearer),
                                 payment.Creditor.Generate(config),
                                 payment.RemittanceInformation.Generate(config));
        }

        /// <summary>
        /// The list is built in the order CdtrAgt, Cdtr, CdtrAcct, which is also their order in the
        /// output. A missing agent or account leaves a null entry in the list rather than removing
        /// it. A null creditor drops the whole block.
        /// </summary>
        private static IEnumerable<XElement> Generate(this IParty creditor, IUserConfig config)
        {
            if (creditor != null)
            {
                var creditorData = new List<XElement>();

                creditorData.Add(creditor.FinancialInstitution.Generate(config));
                creditorData.Add(GetXElement("Cdtr", GetXElement("Nm", creditor.Name), creditor.Address.Generate(config)));
                creditorData.Add(creditor.Account.Generate(config));

                return creditorData;
            }

            return null;
        }

        /// <summary>
        /// Both IBAN and account number are passed under Id, the same shape as the debtor account
        /// but without the Tp element.
        /// </summary>
        private static XElement Generate(this IAccount creditorAccount, IUserConfig config)
        {
            if (creditorAccount != null)
            {
                return GetXElement("CdtrAcct",
                                   GetXElement("Id",
                                               GetXElement("IBAN", creditorAccount.Iban),
                                               GetXElement("Othr",
                                                           GetXElement("Id", creditorAccount.Number))));
            }

            return null;
        }

        /// <summary>
        /// Besides the BIC and clearing system data, this agent block also carries the agent's
        /// name, its postal address and an optional postal account. The debtor agent block does not
        /// include these extra fields.
        /// </summary>
        private static XElement Generate(this IFinancialInstitution creditorAgent, IUserConfig config)
        {
            if (creditorAgent != null)
            {
                return GetXElement("CdtrAgt",
                                   GetXElement("FinInstnId",
                                               GetXElement("BIC", creditorAgent.Bic),
                                               GetXElement("ClrSysMmbId",
                                                           GetXElement("ClrSysId",
                                                                       GetXElement("Cd", creditorAgent.BankCodeType)),
                                                                GetXElement("MmbId", creditorAgent.BankCode)),
                                               GetXElement("Nm", creditorAgent.Name),
                                               creditorAgent.Address.Generate(config),
                                               creditorAgent.PostalAccount.GeneratePostalAccount(config)));
            }

            return null;
        }

        /// <summary>
        /// Only the account number is used, wrapped as Othr/Id inside FinInstnId.
        /// </summary>
        private static XElement GeneratePostalAccount(this IAccount postalAccount, IUserConfig config)
        {
            if (postalAccount != null)
            {
                return GetXElement("Othr",
                                   GetXElement("Id", postalAccount.Number));
                
            }

            return null;
        }

        /// <summary>
        /// When CreditorReference is set, it is tagged with code SCOR and written as the first Ref,
        /// and the second Ref receives null. When it is null, the code slot is null and
        /// ReferenceNumber goes into the second Ref. The unstructured communication is passed in
        /// either case.
        /// </summary>
        private static XElement Generate(this IRemittanceInformation remittanceInfo, IUserConfig config)
        {
            if (remittanceInfo != null)
            {
                return GetXElement("RmtInf",
                                    GetXElement("Ustrd", remittanceInfo.Communication),
                                    GetXElement("Strd",
                                                GetXElement("CdtrRefInf",
                                                            GetXElement("Tp",
                                                                        GetXElement("CdOrPrtry",
                                                                                    GetXElement("Cd", remittanceInfo.CreditorReference != null ? "SCOR" : null))),
                                                            GetXElement("Ref", remittanceInfo.CreditorReference),
                                                            GetXElement("Ref", remittanceInfo.CreditorReference == null ? remittanceInfo.ReferenceNumber : null))));
            }

            return null;
        }

        /// <summary>
        /// The address is passed as separate fields in the order street, building number, postcode,
        /// town, country, and a null address yields null.
        /// </summary>
        private static XElement Generate(this IAddress creditorAddress, IUserConfig config)
        {
            if (creditorAddress != null)
            {
                return GetXElement("PstlAdr",
                                   GetXElement("StrtNm", creditorAddress.StreetName),
                                   GetXElement("BldgNb", creditorAddress.BuildingNumber),
                                   GetXElement("PstCd", creditorAddress.Postcode),
                                   GetXElement("TwnNm", creditorAddress.TownName),
                                   GetXElement("Ctry", creditorAddress.Country));
            }

            return null;
        }
    }
}

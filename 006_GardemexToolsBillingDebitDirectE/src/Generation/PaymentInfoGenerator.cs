/*
 * Turns one group of transactions into a PmtInf element: the group key supplies the collection
 * date and local instrument, the creditor data and scheme identification are written once, and
 * each transaction becomes a DrctDbtTxInf child. The overloads for accounts, agents and addresses
 * return null for null input and build through GetXElement, so any branch whose values are all
 * null disappears instead of leaving an empty element. Children keep the order in which they are
 * listed.
 */
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

using Gardemex.Tools.Billing.DebitDirect.Engine.Model;

using static Gardemex.Tools.Billing.DebitDirect.Engine.Generation.XmlExtensions;

namespace Gardemex.Tools.Billing.DebitDirect.Engine.Generation
{
    /// <summary>
    /// Builds one PmtInf element per group, with one DrctDbtTxInf per transaction.
    /// </summary>
    internal static class PaymentInfoGenerator
    {
        public static XElement Generate(
            IGrouping<PaymentInfoKey, AtomicDebitDirect> order,
            string chargesAccountId,
            ChargesType chargesType,
            Party creditor)
        {
            // PmtInfId is a fresh Guid in N format behind the prefix, 35 characters in all, new on
            // every call. NbOfTxs counts all transactions while CtrlSum adds only non-null
            // amounts: 10.50, null and 4.25 give NbOfTxs 3 and CtrlSum 14.75.
            return GetXElement(
                    "PmtInf",
                        GetXElement("PmtInfId", "PMT" + System.Guid.NewGuid().ToString("N")),
                        GetXElement("PmtMtd", "DD"),
                        GetXElement("NbOfTxs", order.Count().ToString(CultureInfo.InvariantCulture)),
                        GetXElement("CtrlSum", (order.Sum(t => t.Amount) ?? 0.0m).ToString(CultureInfo.InvariantCulture)),
                        GetXElement(
                            "PmtTpInf",
                                GetXElement("SvcLvl", GetXElement("Prtry", "CHDD")),
                                GetXElement("LclInstrm", GetXElement("Prtry", order.Key.LocalInstrument))),
                        GetXElement("ReqdColltnDt", order.Key.RequestedCollectionDate.ToString("yyyy'-'MM'-'dd", CultureInfo.InvariantCulture)),
                        GetXElement("Cdtr", GetXElement("Nm", creditor.Name), Generate(creditor.Address)),
                        Generate("CdtrAcct", creditor.Account),
                        Generate("CdtrAgt", creditor.FinancialInstitution),
                        GetXElement("ChrgBr", chargesType.ToString()),
                        GetXElement(
                            "CdtrSchmeId",
                                GetXElement(
                                    "Id",
                                        GetXElement(
                                            "PrvtId",
                                                GetXElement(
                                                    "Othr",
                                                        GetXElement("Id", chargesAccountId),
                                                        GetXElement("SchmeNm", GetXElement("Prtry", "CHDD")))))),
                        order.Select(Generate).ToList());
        }

        /// <summary>
        /// InstrId is the Identification with an INS prefix, and EndToEndId is the Identification
        /// itself. Currency must not be null, because XAttribute rejects a null value. With a null
        /// Amount the InstdAmt element still appears, holding only Ccy.
        /// </summary>
        private static XElement Generate(AtomicDebitDirect transaction)
        {
            // A null remittance skips RmtInf outright. Otherwise RmtInf still vanishes when
            // Communication and ReferenceNumber are both null, and Strd appears only with a
            // reference.
            var remittance = transaction.RemittanceInformation;

            return GetXElement(
                    "DrctDbtTxInf",
                        GetXElement(
                            "PmtId",
                                GetXElement("InstrId", "INS" + transaction.Identification),
                                GetXElement("EndToEndId", transaction.Identification)),
                        GetXElement(
                            "InstdAmt",
                            new XAttribute("Ccy", transaction.Currency),
                            transaction.Amount?.ToString(CultureInfo.InvariantCulture)),
                        Generate("DbtrAgt", transaction.Debtor.FinancialInstitution),
                        GetXElement("Dbtr", GetXElement("Nm", transaction.Debtor.Name), Generate(transaction.Debtor.Address)),
                        Generate("DbtrAcct", transaction.Debtor.Account),
                        remittance == null
                            ? null
                            : GetXElement(
                                "RmtInf",
                                    GetXElement("Ustrd", remittance.Communication),
                                    GetXElement("Strd", GetXElement("CdtrRefInf", GetXElement("Ref", remittance.ReferenceNumber)))));
        }

        /// <summary>
        /// IBAN and Othr are both prepared and GetXElement drops the null one: an account with only
        /// an IBAN yields Id with just IBAN, and one with neither yields no element, not even the
        /// named wrapper.
        /// </summary>
        private static XElement Generate(string name, Account account)
        {
            return account == null
                ? null
                : GetXElement(
                    name,
                        GetXElement(
                            "Id",
                                GetXElement("IBAN", account.Iban),
                                GetXElement("Othr", GetXElement("Id", account.Number))));
        }

        /// <summary>
        /// ClrSysMmbId vanishes when BankCodeType and BankCode are both null, so an agent holding
        /// only a BVR number yields FinInstnId with just Othr.
        /// </summary>
        private static XElement Generate(string name, FinancialInstitution agent)
        {
            return agent == null
                ? null
                : GetXElement(
                    name,
                        GetXElement(
                            "FinInstnId",
                                GetXElement("BIC", agent.Bic),
                                GetXElement(
                                    "ClrSysMmbId",
                                        GetXElement("ClrSysId", GetXElement("Cd", agent.BankCodeType)),
                                        GetXElement("MmbId", agent.BankCode)),
                                GetXElement("Nm", agent.Name),
                                Generate(agent.Address),
                                GetXElement("Othr", GetXElement("Id", agent.BvrNumber))));
        }

        /// <summary>
        /// Structured parts and the unstructured AdrLine can coexist. Each appears only when set,
        /// and an address with no value set yields no PstlAdr.
        /// </summary>
        private static XElement Generate(Address address)
        {
            return address == null
                ? null
                : GetXElement(
                    "PstlAdr",
                        GetXElement("StrtNm", address.StreetName),
                        GetXElement("BldgNb", address.BuildingNumber),
                        GetXElement("PstCd", address.Postcode),
                        GetXElement("TwnNm", address.TownName),
                        GetXElement("Ctry", address.Country),
                        GetXElement("AdrLine", address.Unstructured));
        }
    }
}

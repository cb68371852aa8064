/*
 * Maps the parts of a camt.054 debit and credit notification that the parsers read. The classes
 * nest as document, notification, entry, entry details and transaction details. Many class names
 * repeat those of the camt.053 set, but they sit in their own namespace, so they are separate
 * types with their own members. Elements that no property names are skipped when reading, and enum
 * text outside the declared names makes the read throw.
 */
using System;
using System.Xml.Serialization;

namespace Quanotra.Payment.Business.Implementation.Resources.Camt054.V4
{
	// XmlSerializer classes for ISO 20022 camt.054.001.04 (urn:iso:std:iso:20022:tech:xsd:camt.054.001.04),
	// holding the elements that the Bvr and Notification parsers read. The namespace is given to the
	// serializer (Utils.XmlSerializers).

	[XmlRoot("Document")]
	public class Document
	{
		/// <summary>
		/// Null when the root holds no BkToCstmrDbtCdtNtfctn element.
		/// </summary>
		public BankToCustomerDebitCreditNotificationV04 BkToCstmrDbtCdtNtfctn { get; set; }
	}

	public class BankToCustomerDebitCreditNotificationV04
	{
		/// <summary>
		/// Each Ntfctn element becomes one array item, in document order.
		/// </summary>
		[XmlElement("Ntfctn")]
		public AccountNotification7[] Ntfctn { get; set; }
	}

	public class AccountNotification7
	{
		[XmlElement("Ntry")]
		public ReportEntry4[] Ntry { get; set; }
	}

	public class ReportEntry4
	{
		public string NtryRef { get; set; }

		/// <summary>
		/// Nullable, so a missing RvslInd reads as null rather than false.
		/// </summary>
		public bool? RvslInd { get; set; }

		public DateAndDateTimeChoice BookgDt { get; set; }

		public DateAndDateTimeChoice ValDt { get; set; }

		[XmlElement("NtryDtls")]
		public EntryDetails3[] NtryDtls { get; set; }
	}

	public class DateAndDateTimeChoice
	{
		/// <summary>
		/// Dt and DtTm both go into a DateTime, and ItemElementName records which one was read.
		/// DataType date reads Dt with no time part.
		/// </summary>
		[XmlElement("Dt", typeof(DateTime), DataType = "date")]
		[XmlElement("DtTm", typeof(DateTime))]
		[XmlChoiceIdentifier("ItemElementName")]
		public DateTime Item { get; set; }

		/// <summary>
		/// XmlIgnore keeps this out of the XML, and when writing its value picks whether Dt or DtTm
		/// is written.
		/// </summary>
		[XmlIgnore]
		public DateItemChoiceType ItemElementName { get; set; }
	}

	/// <summary>
	/// The names must match the element names in Item's attributes, because the serializer pairs
	/// them by name.
	/// </summary>
	public enum DateItemChoiceType
	{
		Dt,
		DtTm
	}

	public class EntryDetails3
	{
		[XmlElement("TxDtls")]
		public EntryTransaction4[] TxDtls { get; set; }
	}

	public class EntryTransaction4
	{
		public TransactionReferences3 Refs { get; set; }

		public ActiveOrHistoricCurrencyAndAmount Amt { get; set; }

		/// <summary>
		/// Nullable, so a transaction without CdtDbtInd reads as null.
		/// </summary>
		public CreditDebitCode? CdtDbtInd { get; set; }

		public BankTransactionCodeStructure4 BkTxCd { get; set; }

		public Charges4 Chrgs { get; set; }

		public TransactionParties3 RltdPties { get; set; }

		public TransactionAgents3 RltdAgts { get; set; }

		public RemittanceInformation7 RmtInf { get; set; }

		public TransactionDates2 RltdDts { get; set; }
	}

	public class TransactionReferences3
	{
		public string MsgId { get; set; }

		public string AcctSvcrRef { get; set; }

		public string PmtInfId { get; set; }

		public string EndToEndId { get; set; }

		/// <summary>
		/// Each Prtry element becomes one item with its own Tp and Ref.
		/// </summary>
		[XmlElement("Prtry")]
		public ProprietaryReference1[] Prtry { get; set; }
	}

	public class ProprietaryReference1
	{
		public string Tp { get; set; }

		public string Ref { get; set; }
	}

	public class ActiveOrHistoricCurrencyAndAmount
	{
		/// <summary>
		/// Ccy comes from the attribute and Value from the text, so &lt;Amt
		/// Ccy="EUR"&gt;5.00&lt;/Amt&gt; gives EUR and 5.00.
		/// </summary>
		[XmlAttribute]
		public string Ccy { get; set; }

		[XmlText]
		public decimal Value { get; set; }
	}

	/// <summary>
	/// Any text other than CRDT or DBIT makes deserialization throw.
	/// </summary>
	public enum CreditDebitCode
	{
		CRDT,
		DBIT
	}

	public class BankTransactionCodeStructure4
	{
		public BankTransactionCodeStructure5 Domn { get; set; }
	}

	public class BankTransactionCodeStructure5
	{
		public BankTransactionCodeStructure6 Fmly { get; set; }
	}

	public class BankTransactionCodeStructure6
	{
		/// <summary>
		/// Only SubFmlyCd is mapped along the Domn and Fmly path.
		/// </summary>
		public string SubFmlyCd { get; set; }
	}

	public class Charges4
	{
		public ActiveOrHistoricCurrencyAndAmount TtlChrgsAndTaxAmt { get; set; }
	}

	public class TransactionDates2
	{
		/// <summary>
		/// Null when the transaction has no acceptance date-time.
		/// </summary>
		public DateTime? AccptncDtTm { get; set; }
	}

	public class RemittanceInformation7
	{
		[XmlElement("Ustrd")]
		public string[] Ustrd { get; set; }

		[XmlElement("Strd")]
		public StructuredRemittanceInformation9[] Strd { get; set; }
	}

	public class StructuredRemittanceInformation9
	{
		public CreditorReferenceInformation2 CdtrRefInf { get; set; }

		[XmlElement("AddtlRmtInf")]
		public string[] AddtlRmtInf { get; set; }
	}

	/// <summary>
	/// Only Ref is mapped; a Tp element inside CdtrRefInf is skipped as unknown.
	/// </summary>
	public class CreditorReferenceInformation2
	{
		public string Ref { get; set; }
	}

	public class TransactionParties3
	{
		public PartyIdentification43 Dbtr { get; set; }

		public CashAccount24 DbtrAcct { get; set; }

		public PartyIdentification43 Cdtr { get; set; }

		public CashAccount24 CdtrAcct { get; set; }
	}

	public class PartyIdentification43
	{
		public string Nm { get; set; }

		public PostalAddress6 PstlAdr { get; set; }
	}

	public class PostalAddress6
	{
		public string StrtNm { get; set; }

		public string BldgNb { get; set; }

		public string PstCd { get; set; }

		public string TwnNm { get; set; }

		public string Ctry { get; set; }

		[XmlElement("AdrLine")]
		public string[] AdrLine { get; set; }
	}

	public class CashAccount24
	{
		public AccountIdentification4Choice Id { get; set; }
	}

	public class AccountIdentification4Choice
	{
		/// <summary>
		/// A string in Item means the account was given by IBAN; a GenericAccountIdentification1
		/// means Othr.
		/// </summary>
		[XmlElement("IBAN", typeof(string))]
		[XmlElement("Othr", typeof(GenericAccountIdentification1))]
		public object Item { get; set; }
	}

	public class GenericAccountIdentification1
	{
		public string Id { get; set; }
	}

	public class TransactionAgents3
	{
		public BranchAndFinancialInstitutionIdentification5 DbtrAgt { get; set; }

		public BranchAndFinancialInstitutionIdentification5 CdtrAgt { get; set; }
	}

	public class BranchAndFinancialInstitutionIdentification5
	{
		public FinancialInstitutionIdentification8 FinInstnId { get; set; }

		public BranchData2 BrnchId { get; set; }
	}

	/// <summary>
	/// Any of these five identifications may be absent, and an absent one reads as null.
	/// </summary>
	public class FinancialInstitutionIdentification8
	{
		public string BICFI { get; set; }

		public ClearingSystemMemberIdentification2 ClrSysMmbId { get; set; }

		public string Nm { get; set; }

		public PostalAddress6 PstlAdr { get; set; }

		public GenericFinancialIdentification1 Othr { get; set; }
	}

	public class ClearingSystemMemberIdentification2
	{
		public ClearingSystemIdentification2Choice ClrSysId { get; set; }

		public string MmbId { get; set; }
	}

	public class ClearingSystemIdentification2Choice
	{
		/// <summary>
		/// Both choices are strings, so only ItemElementName tells Cd from Prtry.
		/// </summary>
		[XmlElement("Cd", typeof(string))]
		[XmlElement("Prtry", typeof(string))]
		[XmlChoiceIdentifier("ItemElementName")]
		public string Item { get; set; }

		[XmlIgnore]
		public CodeItemChoiceType ItemElementName { get; set; }
	}

	public enum CodeItemChoiceType
	{
		Cd,
		Prtry
	}

	public class GenericFinancialIdentification1
	{
		public string Id { get; set; }
	}

	public class BranchData2
	{
		public string Nm { get; set; }
	}
}

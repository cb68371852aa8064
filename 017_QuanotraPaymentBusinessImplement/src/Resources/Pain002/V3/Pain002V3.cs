/*
 * Maps a pain.002 status report onto objects: Document holds the report, whose group entry and
 * per-order entries each carry a status code and optional reasons, and each order lists its
 * transactions with their original reference. Repeated elements are flat arrays marked with
 * XmlElement, so an absent element can leave an array null and readers substitute an empty one.
 * Choice elements keep one of several element kinds in one Item property.
 */
using System;
using System.Xml.Serialization;

namespace Quanotra.Payment.Business.Implementation.Resources.Pain002.V3
{
	// XmlSerializer classes for ISO 20022 pain.002.001.03 (urn:iso:std:iso:20022:tech:xsd:pain.002.001.03),
	// holding the elements that the StatusReport parser reads. The namespace is given to the
	// serializer (Utils.XmlSerializers). OriginalTransactionReference13 and the types below it are
	// walked by reflection (FieldsParser), so they hold no arrays.

	[XmlRoot("Document")]
	public class Document
	{
		public CustomerPaymentStatusReportV03 CstmrPmtStsRpt { get; set; }
	}

	public class CustomerPaymentStatusReportV03
	{
		public OriginalGroupInformation20 OrgnlGrpInfAndSts { get; set; }

		/// <summary>
		/// Each OrgnlPmtInfAndSts element becomes one array entry, one per original payment order.
		/// </summary>
		[XmlElement("OrgnlPmtInfAndSts")]
		public OriginalPaymentInformation1[] OrgnlPmtInfAndSts { get; set; }
	}

	public class OriginalGroupInformation20
	{
		public string OrgnlMsgId { get; set; }

		public GroupStatus3Code GrpSts { get; set; }

		[XmlElement("StsRsnInf")]
		public StatusReasonInformation8[] StsRsnInf { get; set; }
	}

	/// <summary>
	/// TransactionGroupStatus3Code; ACCP comes first so that an absent status reads as accepted.
	/// </summary>
	public enum GroupStatus3Code
	{
		ACCP,
		ACTC,
		RCVD,
		PART,
		RJCT,
		PDNG,
		ACSP,
		ACSC,
		ACWC
	}

	public class OriginalPaymentInformation1
	{
		public string OrgnlPmtInfId { get; set; }

		public GroupStatus3Code PmtInfSts { get; set; }

		[XmlElement("StsRsnInf")]
		public StatusReasonInformation8[] StsRsnInf { get; set; }

		[XmlElement("TxInfAndSts")]
		public PaymentTransactionInformation25[] TxInfAndSts { get; set; }
	}

	public class PaymentTransactionInformation25
	{
		public string OrgnlEndToEndId { get; set; }

		/// <summary>
		/// A missing TxSts reads as ACTC, the first member of its enum and so its default value 0.
		/// </summary>
		public TransactionIndividualStatus3Code TxSts { get; set; }

		[XmlElement("StsRsnInf")]
		public StatusReasonInformation8[] StsRsnInf { get; set; }

		public OriginalTransactionReference13 OrgnlTxRef { get; set; }
	}

	public enum TransactionIndividualStatus3Code
	{
		ACTC,
		RJCT,
		PDNG,
		ACCP,
		ACSP,
		ACSC,
		ACWC
	}

	public class StatusReasonInformation8
	{
		public StatusReason6Choice Rsn { get; set; }

		[XmlElement("AddtlInf")]
		public string[] AddtlInf { get; set; }
	}

	public class StatusReason6Choice
	{
		/// <summary>
		/// The serializer sets ItemElementName to Cd or Prtry to record which element filled Item;
		/// the enum member names must match these element names.
		/// </summary>
		[XmlElement("Cd", typeof(string))]
		[XmlElement("Prtry", typeof(string))]
		[XmlChoiceIdentifier("ItemElementName")]
		public string Item { get; set; }

		/// <summary>
		/// XmlIgnore keeps the choice marker from being read or written as an element of its own.
		/// </summary>
		[XmlIgnore]
		public CodeItemChoiceType ItemElementName { get; set; }
	}

	public enum CodeItemChoiceType
	{
		Cd,
		Prtry
	}

	public class OriginalTransactionReference13
	{
		public AmountType3Choice Amt { get; set; }

		/// <summary>
		/// Read as an xs:date with the time at midnight; being non-nullable, a missing date gives
		/// DateTime.MinValue.
		/// </summary>
		[XmlElement(DataType = "date")]
		public DateTime ReqdExctnDt { get; set; }

		public PartyIdentification32 Dbtr { get; set; }

		public CashAccount16 DbtrAcct { get; set; }

		public BranchAndFinancialInstitutionIdentification4 CdtrAgt { get; set; }

		public PartyIdentification32 Cdtr { get; set; }

		public CashAccount16 CdtrAcct { get; set; }

		public RemittanceInformation5 RmtInf { get; set; }
	}

	public class AmountType3Choice
	{
		/// <summary>
		/// Only InstdAmt is mapped, so Item is an ActiveOrHistoricCurrencyAndAmount or null.
		/// </summary>
		[XmlElement("InstdAmt", typeof(ActiveOrHistoricCurrencyAndAmount))]
		public object Item { get; set; }
	}

	public class ActiveOrHistoricCurrencyAndAmount
	{
		[XmlAttribute]
		public string Ccy { get; set; }

		/// <summary>
		/// The element text is the amount and Ccy its currency: a text of 12.50 with Ccy CHF gives
		/// Value 12.50.
		/// </summary>
		[XmlText]
		public decimal Value { get; set; }
	}

	public class PartyIdentification32
	{
		public string Nm { get; set; }
	}

	public class CashAccount16
	{
		public AccountIdentification4Choice Id { get; set; }
	}

	public class AccountIdentification4Choice
	{
		/// <summary>
		/// Item is a string for an IBAN and a GenericAccountIdentification1 for Othr, so readers
		/// must test its type.
		/// </summary>
		[XmlElement("IBAN", typeof(string))]
		[XmlElement("Othr", typeof(GenericAccountIdentification1))]
		public object Item { get; set; }
	}

	public class GenericAccountIdentification1
	{
		public string Id { get; set; }
	}

	public class BranchAndFinancialInstitutionIdentification4
	{
		public FinancialInstitutionIdentification7 FinInstnId { get; set; }
	}

	public class FinancialInstitutionIdentification7
	{
		public string BIC { get; set; }
	}

	public class RemittanceInformation5
	{
		public string Ustrd { get; set; }
	}
}

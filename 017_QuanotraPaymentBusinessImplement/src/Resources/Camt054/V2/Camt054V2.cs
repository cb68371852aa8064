using System.Xml.Serialization;

namespace Quanotra.Payment.Business.Implementation.Resources.Camt054.V2
{
	// XmlSerializer classes for ISO 20022 camt.054.001.02 (urn:iso:std:iso:20022:tech:xsd:camt.054.001.02),
	// holding the references that the Notification parser reads. The namespace is given to the
	// serializer (Utils.XmlSerializers).

	[XmlRoot("Document")]
	public class Document
	{
		public BankToCustomerDebitCreditNotificationV02 BkToCstmrDbtCdtNtfctn { get; set; }
	}

	public class BankToCustomerDebitCreditNotificationV02
	{
		[XmlElement("Ntfctn")]
		public AccountNotification2[] Ntfctn { get; set; }
	}

	public class AccountNotification2
	{
		[XmlElement("Ntry")]
		public ReportEntry2[] Ntry { get; set; }
	}

	public class ReportEntry2
	{
		[XmlElement("NtryDtls")]
		public EntryDetails1[] NtryDtls { get; set; }
	}

	public class EntryDetails1
	{
		[XmlElement("TxDtls")]
		public EntryTransaction2[] TxDtls { get; set; }
	}

	public class EntryTransaction2
	{
		public TransactionReferences2 Refs { get; set; }
	}

	public class TransactionReferences2
	{
		public string MsgId { get; set; }

		public string PmtInfId { get; set; }

		public string EndToEndId { get; set; }
	}
}

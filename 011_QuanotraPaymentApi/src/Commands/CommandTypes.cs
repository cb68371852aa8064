namespace Quanotra.Payment.Api.Commands
{
	/// <summary>
	/// Values are numbered in declaration order, so inserting or reordering members shifts every
	/// later value and breaks any stored or serialized numbers.
	/// </summary>
	public enum CommandTypes
	{
		Dummy,

		LoadIssuer,

		SignalStreamEndCommand,
		SetPassword,
		/// <summary>
		/// Creates payments that are not yet inserted and inserts any still pending.
		/// </summary>
		CreatePayments,        //Create non-inserted payments and insert non-inserted payments
		DeletePayments,
		AddPayments,           //Add non-inserted payments to specified order
		RemovePayments,
		/// <summary>
		/// Creates the order and attaches non-inserted payments in one command instead of
		/// CreateOrder followed by AddPayments.
		/// </summary>
		CreateOrder,           //Create an empty order and add non inserted payments to it in a single command
		CommitOrder,
		/// <summary>
		/// The response may or may not carry files, depending on whether rejections occurred.
		/// </summary>
		ImportDtaOrder,        //Import a DTA file and turn it into a commitable order, might or might not
		// return files in case of rejections
		ImportPayments,
		AbortOrder,
		ArchiveOrder,
		UnarchiveOrder,
		GenerateOrder,
		GenerateOrderCopy,
		ModifyOrderInfo,
		SetOrderTransmissionState,

		AckBvrs,
		UnackBvrs,

		Transmit,
		RetrieveServerFiles,

		/// <summary>
		/// Login commands group here, and Logout ends the session they open.
		/// </summary>
		LoginPostFinance,
		LoginPostFinancePasscode,
		MobileLoginPostFinance,
		MobileSessionPostFinance,
		Logout,              //Closes POST FINANCE session

		ProcessStatusReports,
		ProcessNotifications,
		ProcessStatements,
		ProcessBvrs,

		GetPendingPayments,
		GetOrders,
		GetArchivedOrders,
		GetOrderPayments,
		GetBvrs,
		GetAcknowledgedBvrs,
		GetBvImage,
		GetStatusReports,
		GetStatements,

		GetAccounts,

		AddFilesToTff,
		ClearTff,
		GetTffFiles,

		AddAccounts,
		ModifyAccount,
		RemoveAccounts,

		SubscribeToFlux,
		UnsubscribeFromFlux
	}
}

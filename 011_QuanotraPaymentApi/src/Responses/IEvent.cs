namespace Quanotra.Payment.Api.Responses
{
	using Codes;
	using System;

	/// <summary>
	/// Defines the type of a baisc event, which a unique identification.
	/// The unique identification can be used to correlate events and completion
	/// responses.
	/// </summary>
	public interface IEvent
	{
		/// <summary>
		/// Gets the unique identification associated with the event.
		/// </summary>
		/// <value>The unique identification.</value>
		System.Guid Identification { get; }

		/// <summary>
		/// Gets the event type.
		/// </summary>
		/// <value>The event type.</value>
		EventTypes Type { get; }
	}

	/// <summary>
	/// Values are numbered in declaration order, so new members go at the end to keep existing
	/// numbers stable.
	/// </summary>
	public enum EventTypes
	{
		// GENERIC

		ValidationReport,


		// SPECIFIC:

		PaymentsContent,        // List of payments
		/// <summary>
		/// Confirms the payment member checking passed.
		/// </summary>
		OperationValidElements, // Confirms payment member checking
		OrdersInfo,          // List of commit ready payment orders

		// Event triggered when some direct action on payments is done
		// without executing Create or Insert commands e.g. Commit or Abort.
		// The event contains pending payments or non inserted payments affected.
		OrderPaymentsChanged,

		// POST FINANCE events

		PaymentStatusReports, // List of status reports
		Statements,           // List of statements
		BvrNotifications,     // List of bvr notifications
		/// <summary>
		/// The challenge must be answered, for example with LoginPostFinancePasscode, before a
		/// login session exists.
		/// </summary>
		PostFinanceChallenge, // Challenge from POST FINANCE at login

		MobileSession, //Generates mobile server session

		LoginSession, //Open user session session once login has succeeded

		FileContent, //Returns a single file specified

		/// <summary>
		/// Reports transmission progress as it runs, so several of these may arrive for one
		/// command.
		/// </summary>
		CompletionPercentage, //Status of a transmission

		MigrationPercentage,	//Status of a profil migration

		AccountsInfo
	}

	/// <summary>
	/// None is the default value of this enum.
	/// </summary>
	public enum FluxTypes
	{
		None,
		Payments,
		Bvrs,
		General,
		Messages,
		PaymentsReturnsBV,
		Import
	}

	/// <summary>
	/// Groups one flux's events and warnings with the command that triggered them.
	/// </summary>
	public interface IFluxEvent
	{
		FluxTypes Type { get; }
		Commands.ICommand Command { get; }
		System.Collections.Generic.IEnumerable<IEvent> Events { get; }
		System.Collections.Generic.IEnumerable<Types.IWarningResponse> Warnings { get; }
	}
}

using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Model.Payment;
using System.Collections.Generic;


namespace Quanotra.Payment.Engine.Queues
{
	/// <summary>
	/// States of an atomic payment in IPaymentQueue. The forward path is Pending, Released,
	/// Transmitted, then Accepted or Rejected, and Accepted then goes to Executed.
	/// UnreleasePayments and UntransmitPayments each step back one state, and RemovePayments works
	/// only on Pending. The numbers follow the forward path except Rejected (3), which comes before
	/// Accepted (4) even though both follow Transmitted, so a numeric comparison does not give the
	/// order of states.
	/// </summary>
	public enum PaymentStatuses
	{
		/// <summary>
		/// AddPayment always places a new payment here, and this is the only state RemovePayments
		/// removes from.
		/// </summary>
		Pending = 0,
		/// <summary>
		/// Reached from Pending through SetPaymentsReleased; UnreleasePayments sends a payment back
		/// to Pending.
		/// </summary>
		Released = 1,
		/// <summary>
		/// Reached from Released through SetPaymentsTransmitted; UntransmitPayments sends a payment
		/// back to Released.
		/// </summary>
		Transmitted = 2,
		/// <summary>
		/// An end state on the branch opposite Accepted. No method on IPaymentQueue moves a payment
		/// out of it, so DeleteAllPayments with this status is the only way to clear these entries.
		/// </summary>
		Rejected = 3,
		/// <summary>
		/// Reached from Transmitted through SetPaymentsAccepted. This is the only state
		/// SetPaymentsExecuted moves a payment out of.
		/// </summary>
		Accepted = 4,
		/// <summary>
		/// The last state on the forward path. No method on IPaymentQueue moves a payment out of
		/// it.
		/// </summary>
		Executed = 5,
	}


	/// <summary>
	/// Interface that defines a queue thact stores references to atomic payments by status
	/// </summary>
	public interface IPaymentQueue
	{
		#region Pending         ->                 ->                    Pending
		//	Adding payments in pending

		/// <summary>
		/// Adds a single atomic payment to the queue (in pending status)
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="paymentId">The id of the payment</param>
		/// <param name="content">The atomic to add to the queue</param>
		void AddPayment(IUserConfig config, string paymentId, IAtomicPayment content);
		#endregion

		#region Pending         -> Pending              -> Pending
		//	Deleting from status Pending
		
		/// <summary>
		/// Removes a series of atomic payments from the queue (status Pending)
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="paymentsIds">The series of ids of atomic payments that will be removed from the queue</param>
		void RemovePayments(IUserConfig config, params string[] paymentsIds);
		#endregion

		#region Pending         -> Pending              -> Released
		//	Changing from status Pending to Released
		
		/// <summary>
		/// Changes the status of a series of atomic payments from Pending to Released
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="paymentsIds">The series of ids of atomic payments whose status will be changed from Pending to Released</param>
		void SetPaymentsReleased(IUserConfig config, params string[] paymentsIds);
		#endregion

		#region Pending         -> Released             -> Pending
		//	Changing from status Released to Pending
		
		/// <summary>
		/// Changes the status of a series of atomic payments from Released to Pending
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="paymentsIds">The series of ids of atomic payments whose status will be changed from Released to Pending</param>
		void UnreleasePayments(IUserConfig config, params string[] paymentsIds);
		#endregion

		#region Pending         -> Released             -> Transmitted
		//	Changing from status Released to Transmitted
		
		/// <summary>
		/// Changes the status of a series of atomic payments from Released to Transmitted
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="paymentsIds">The series of ids of atomic payments whose status will be changed from Released to Transmitted</param>
		void SetPaymentsTransmitted(IUserConfig config, params string[] paymentsIds);
		#endregion

		#region Pending         -> Transmitted          -> Released
		//	Changing from status Transmitted to Released
		
		/// <summary>
		/// Changes the status of a series of atomic payments from Transmitted to Released
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="paymentsIds">The series of ids of atomic payments whose status will be changed from Transmitted to Released</param>
		void UntransmitPayments(IUserConfig config, params string[] paymentsIds);
		#endregion

		#region Transmitted      -> Accepted                           -> Accepted
		//	Changing from status Transmitted to Accepted
		
		/// <summary>
		/// Changes the status of a series of atomic payments from Transmitted to Accepted
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="paymentsIds">The series of ids of atomic payments whose status will be changed from Transmitted to Accepted</param>
		void SetPaymentsAccepted(IUserConfig config, params string[] paymentsIds);
		#endregion

		#region Transmitted      -> Rejected                           -> Rejected
		//	Changing from status Transmitted to Rejected
		
		/// <summary>
		/// Changes the status of a series of atomic payments from Transmitted to Rejected
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="paymentsIds">The series of ids of atomic payments whose status will be changed from Transmitted to Rejected</param>
		void SetPaymentsRejected(IUserConfig config, params string[] paymentsIds);
		#endregion

		#region Accepted         -> Executed             -> Released
		//	Changing from status Accepted to Executed
		
		/// <summary>
		/// Changes the status of a series of atomic payments from Accepted to Executed
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="paymentsIds">The series of ids of atomic payments whose status will be changed from Accepted to Executed</param>
		void SetPaymentsExecuted(IUserConfig config, params string[] paymentsIds);
		#endregion

		/// <summary>
		/// Deletes all atomic payments in the series that currently have the specified status
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="status">The status of the atomic payments that will be deleted</param>
		void DeleteAllPayments(IUserConfig config, PaymentStatuses status);

		/// <summary>
		/// Verifies whether an atomic payment exists in the queue with the specified status
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="status">The status of the atomic payment for with the existance is verified</param>
		/// <param name="paymentId">The id of the atomic payment for which the existence is verified</param>
		/// <returns></returns>
		bool PaymentExists(IUserConfig config, PaymentStatuses status, string paymentId);

		/// <summary>
		/// Gets the list of ids of all payment that currently have the specified status
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="status">The status of the atomic payments for which the ids will be returned</param>
		/// <returns></returns>
		IEnumerable<string> GetPaymentsIdsFromStatus(IUserConfig config, PaymentStatuses status);
		
		/// <summary>
		/// Gets an atomic payment in the queue with the specified id and specified status
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="paymentId">The id of the atomic payment that will be returned</param>
		/// <param name="status">The status of the atomic payment that will be returned</param>
		/// <returns></returns>
		IAtomicPayment GetPaymentFromId(IUserConfig config, string paymentId, PaymentStatuses status);
		
		/// <summary>
		/// Gets the list of all atomic payments that are currently in the specified status
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="status">The status of the atomic payments that will be returned</param>
		/// <returns></returns>
		IEnumerable<IAtomicPayment> GetPaymentsFromStatus(IUserConfig config, PaymentStatuses status);
	}
}

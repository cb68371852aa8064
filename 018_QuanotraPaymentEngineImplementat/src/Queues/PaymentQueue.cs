using System.Collections.Generic;
using System.Linq;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Engine.Exceptions;
using Quanotra.Payment.Engine.Queues;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Payment.Factories;
using Quanotra.Payment.Storage.Exceptions;
using Quanotra.Payment.Storage.Store;

namespace Quanotra.Payment.Engine.Implementation.Queues
{
	/// <summary>
	/// Implementation of <see cref="IPaymentQueue" />
	/// </summary>
	internal class PaymentQueue : IPaymentQueue
	{
		private readonly IStore Store;

		public PaymentQueue()
		{
			this.Store = InterfaceProvider.Provide<IStore>();
		}

		/// <summary>
		/// Add a payment to the <see cref="PaymentStatuses.Pending" /> list.<para />
		/// Placing an already pending payment in this list a second time will have no effect.
		/// </summary>
		/// <param name="config">System config <see cref="IUserConfig" /></param>
		/// <param name="paymentId">The payment id</param>
		/// <param name="content">The atomic payment <see cref="IAtomicPayment" /></param>
		/// <exception cref="EngineOperationException">Could not add element</exception>
		public void AddPayment(IUserConfig config, string paymentId, IAtomicPayment content)
		{
			// Serialization runs before the try block, so a factory failure is not turned into an
			// EngineOperationException.
			var json = InterfaceProvider.Provide<IAtomicPaymentFactory>().ExportToJson(content);
			try
			{
				// The id is checked against all six lists, so one payment id can exist in at most
				// one list and can never be re-added after it has left Pending, for example once
				// it is Executed.
				if (!this.PaymentExists(config, PaymentStatuses.Pending, paymentId) &&
					!this.PaymentExists(config, PaymentStatuses.Released, paymentId) &&
					!this.PaymentExists(config, PaymentStatuses.Transmitted, paymentId) &&
					!this.PaymentExists(config, PaymentStatuses.Accepted, paymentId) &&
					!this.PaymentExists(config, PaymentStatuses.Rejected, paymentId) &&
					!this.PaymentExists(config, PaymentStatuses.Executed, paymentId))
				{
					this.Store.AddElementToQueue(config, "Payments", PaymentStatuses.Pending.ToString(), paymentId, json);
				}
			}
			catch (StoreException ex)
			{
				throw new EngineOperationException($"Could not add to the Pending list the payment with id {paymentId}", ex);
			}
		}

		/// <summary>
		/// Remove payments from <see cref="PaymentStatuses.Pending" /> or <see cref="PaymentStatuses.Released" /> lists
		/// </summary>
		/// <param name="config">System config <see cref="IUserConfig" /></param>
		/// <param name="paymentsIds">Any number of payment ids</param>
		/// <exception cref="EngineOperationException">Could not remove element</exception>
		public void RemovePayments(IUserConfig config, params string[] paymentsIds)
		{
			foreach (var paymentId in paymentsIds)
			{
				try
				{
					// Pending is checked first; when the id is in neither Pending nor Released it
					// is silently skipped, so payments already transmitted or later are never
					// removed here.
					if (this.PaymentExists(config, PaymentStatuses.Pending, paymentId))
					{
						this.Store.RemoveElementFromQueue(config, "Payments", PaymentStatuses.Pending.ToString(), paymentId);
					}
					else if (this.PaymentExists(config, PaymentStatuses.Released, paymentId))
					{
						this.Store.RemoveElementFromQueue(config, "Payments", PaymentStatuses.Released.ToString(), paymentId);
					}
				}
				catch (StoreException ex)
				{
					throw new EngineOperationException($"Could not remove the payment with id {paymentId}", ex);
				}
			}
		}

		/// <summary>
		/// Move payments from the <see cref="PaymentStatuses.Pending" /> list to the <see cref="PaymentStatuses.Released" /> list
		/// </summary>
		/// <param name="config">System config <see cref="IUserConfig" /></param>
		/// <param name="paymentsIds">Any number of payment ids</param>
		/// <exception cref="EngineOperationException">Could not move element</exception>
		public void SetPaymentsReleased(IUserConfig config, params string[] paymentsIds)
		{
			// The store decides what happens when an id is not in Pending; any StoreException is
			// wrapped and stops the remaining ids.
			this.ChangePaymentStatus(config, paymentsIds, PaymentStatuses.Pending, PaymentStatuses.Released);
		}

		/// <summary>
		/// Move payments from the <see cref="PaymentStatuses.Released" /> list to the <see cref="PaymentStatuses.Pending" /> list
		/// </summary>
		/// <param name="config">System config <see cref="IUserConfig" /></param>
		/// <param name="paymentsIds">Any number of payment ids</param>
		/// <exception cref="EngineOperationException">Could not move element</exception>
		public void UnreleasePayments(IUserConfig config, params string[] paymentsIds)
		{
			this.ChangePaymentStatus(config, paymentsIds, PaymentStatuses.Released, PaymentStatuses.Pending);
		}

		/// <summary>
		/// Move payments from the <see cref="PaymentStatuses.Transmitted" /> list to the <see cref="PaymentStatuses.Released" /> list
		/// </summary>
		/// <param name="config">System config <see cref="IUserConfig" /></param>
		/// <param name="paymentsIds">Any number of payment ids</param>
		/// <exception cref="EngineOperationException">Could not move element</exception>
		public void UntransmitPayments(IUserConfig config, params string[] paymentsIds)
		{
			this.ChangePaymentStatus(config, paymentsIds, PaymentStatuses.Transmitted, PaymentStatuses.Released);
		}

		/// <summary>
		/// Move payments from the <see cref="PaymentStatuses.Released" /> list to the <see cref="PaymentStatuses.Transmitted" /> list
		/// </summary>
		/// <param name="config">System config <see cref="IUserConfig" /></param>
		/// <param name="paymentsIds">Any number of payment ids</param>
		/// <exception cref="EngineOperationException">Could not move element</exception>
		public void SetPaymentsTransmitted(IUserConfig config, params string[] paymentsIds)
		{
			this.ChangePaymentStatus(config, paymentsIds, PaymentStatuses.Released, PaymentStatuses.Transmitted);
		}

		/// <summary>
		/// Move payments from the <see cref="PaymentStatuses.Transmitted" /> or <see cref="PaymentStatuses.Released" /> list to
		/// the <see cref="PaymentStatuses.Accepted" /> list
		/// </summary>
		/// <param name="config">System config <see cref="IUserConfig" /></param>
		/// <param name="paymentsIds">Any number of payment ids</param>
		/// <exception cref="EngineOperationException">Could not move element</exception>
		public void SetPaymentsAccepted(IUserConfig config, params string[] paymentsIds)
		{
			// Ids found in neither Transmitted nor Released are skipped without an error.
			// Transmitted is tried before Released.
			foreach (var paymentId in paymentsIds)
			{
				// The existence checks sit outside ChangePaymentStatus's try block, so a
				// StoreException from them reaches the caller unwrapped.
				if (this.PaymentExists(config, PaymentStatuses.Transmitted, paymentId))
					this.ChangePaymentStatus(config, new[] { paymentId }, PaymentStatuses.Transmitted, PaymentStatuses.Accepted);
				else if (this.PaymentExists(config, PaymentStatuses.Released, paymentId))
					this.ChangePaymentStatus(config, new[] { paymentId }, PaymentStatuses.Released, PaymentStatuses.Accepted);
			}
		}

		/// <summary>
		/// Move payments from the <see cref="PaymentStatuses.Transmitted" /> or <see cref="PaymentStatuses.Released" /> list to
		/// the <see cref="PaymentStatuses.Rejected" /> list
		/// </summary>
		/// <param name="config">System config <see cref="IUserConfig" /></param>
		/// <param name="paymentsIds">Any number of payment ids</param>
		/// <exception cref="EngineOperationException">Could not move element</exception>
		public void SetPaymentsRejected(IUserConfig config, params string[] paymentsIds)
		{
			// Ids found in neither Transmitted nor Released are skipped without an error.
			// Transmitted is tried before Released.
			foreach (var paymentId in paymentsIds)
			{
				if (this.PaymentExists(config, PaymentStatuses.Transmitted, paymentId))
					this.ChangePaymentStatus(config, new[] { paymentId }, PaymentStatuses.Transmitted, PaymentStatuses.Rejected);
				else if (this.PaymentExists(config, PaymentStatuses.Released, paymentId))
					this.ChangePaymentStatus(config, new[] { paymentId }, PaymentStatuses.Released, PaymentStatuses.Rejected);
			}
		}

		/// <summary>
		/// Move payments from the <see cref="PaymentStatuses.Accepted" />, <see cref="PaymentStatuses.Transmitted" /> or
		/// <see cref="PaymentStatuses.Released" /> list to the <see cref="PaymentStatuses.Executed" /> list
		/// </summary>
		/// <param name="config">System config <see cref="IUserConfig" /></param>
		/// <param name="paymentsIds">Any number of payment ids</param>
		/// <exception cref="EngineOperationException">Could not move element</exception>
		public void SetPaymentsExecuted(IUserConfig config, params string[] paymentsIds)
		{
			// Lists are tried in the order Accepted, Transmitted, Released; ids in none of them,
			// such as Pending or Rejected ones, are skipped silently.
			foreach (var paymentId in paymentsIds)
			{
				if (this.PaymentExists(config, PaymentStatuses.Accepted, paymentId))
					this.ChangePaymentStatus(config, new[] { paymentId }, PaymentStatuses.Accepted, PaymentStatuses.Executed);
				else if (this.PaymentExists(config, PaymentStatuses.Transmitted, paymentId))
					this.ChangePaymentStatus(config, new[] { paymentId }, PaymentStatuses.Transmitted, PaymentStatuses.Executed);
				else if (this.PaymentExists(config, PaymentStatuses.Released, paymentId))
					this.ChangePaymentStatus(config, new[] { paymentId }, PaymentStatuses.Released, PaymentStatuses.Executed);
			}
		}

		/// <summary>
		/// Empty the whole payments queue
		/// </summary>
		/// <param name="config">System config <see cref="IUserConfig" /></param>
		/// <param name="status"><see cref="PaymentStatuses" /></param>
		/// <exception cref="EngineOperationException">Could not delete element</exception>
		public void DeleteAllPayments(IUserConfig config, PaymentStatuses status)
		{
			try
			{
				// The whole "Payments" queue is destroyed, covering every status list; the status
				// argument is not read.
				this.Store.DestroyQueue(config, "Payments");
			}
			catch (StoreException ex)
			{
				throw new EngineOperationException("Could not delete all payments", ex);
			}
		}

		/// <summary>
		/// Check if the payment does exist in the given queue list type.
		/// </summary>
		/// <param name="config">System config <see cref="IUserConfig" /></param>
		/// <param name="status"><see cref="PaymentStatuses" /></param>
		/// <param name="paymentId">A payment id</param>
		/// <returns><c>True</c> if the pyament does exist in the given list, <c>false</c> otherwise</returns>
		public bool PaymentExists(IUserConfig config, PaymentStatuses status, string paymentId)
		{
			// Only the one named list is searched; callers that need "anywhere in the queue" must
			// test each status, as AddPayment does.
			return this.Store.ElementDoesExistInQueue(config, "Payments", status.ToString(), paymentId);
		}

		/// <summary>
		/// Get all payments ids from the given list.
		/// </summary>
		/// <param name="config">System config <see cref="IUserConfig" /></param>
		/// <param name="status"><see cref="PaymentStatuses" /></param>
		/// <returns>Every payments ids in the queue list <see cref="PaymentStatuses" /></returns>
		public IEnumerable<string> GetPaymentsIdsFromStatus(IUserConfig config, PaymentStatuses status)
		{
			return this.Store.GetAllElementsIdsFromQueue(config, "Payments", status.ToString());
		}

		/// <summary>
		/// Get an atomic payment from the given queue list type.<para />
		/// </summary>
		/// <param name="config">System config <see cref="IUserConfig" /></param>
		/// <param name="paymentId">The payment id</param>
		/// <param name="status"><see cref="PaymentStatuses" /></param>
		/// <returns>An <see cref="IAtomicPayment" /></returns>
		public IAtomicPayment GetPaymentFromId(IUserConfig config, string paymentId, PaymentStatuses status)
		{
			var factory = InterfaceProvider.Provide<IAtomicPaymentFactory>();
			// Reading the Content of what the store returns means the id must be in that list; the
			// behaviour for a missing id depends on the store.
			var json = this.Store.GetElementFromQueue(config, "Payments", status.ToString(), paymentId).Content;

			return factory.CreateFromJson(json);
		}

		/// <summary>
		/// Get all atomic payment from the given queue list type.<para />
		/// </summary>
		/// <param name="config">System config <see cref="IUserConfig" /></param>
		/// <param name="status"><see cref="PaymentStatuses" /></param>
		/// <returns>Every <see cref="IAtomicPayment" /> found in the queue list</returns>
		public IEnumerable<IAtomicPayment> GetPaymentsFromStatus(IUserConfig config, PaymentStatuses status)
		{
			var factory = InterfaceProvider.Provide<IAtomicPaymentFactory>();

			// ToList deserializes every payment in the list at once, so a single unreadable entry
			// fails the whole call.
			return this.Store.GetAllElementsFromQueue(config, "Payments", status.ToString())
				.Select(element => element.Content)
				.Select(json => factory.CreateFromJson(json)).ToList();
		}

		private void ChangePaymentStatus(IUserConfig config, IEnumerable<string> paymentsIds, PaymentStatuses oldStatus, PaymentStatuses newStatus)
		{
			// Each id moves on its own; on failure the earlier ids stay moved and the rest are not
			// tried.
			foreach (var paymentId in paymentsIds)
			{
				try
				{
					this.Store.ChangeElementStatus(config, "Payments", paymentId, oldStatus.ToString(), newStatus.ToString());
				}
				catch (StoreException ex)
				{
					throw new EngineOperationException($"Could not move the payment with id {paymentId} from the {oldStatus} to the {newStatus} list", ex);
				}
			}
		}
	}
}

using System.Collections.Generic;
using System.Linq;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Engine.Exceptions;
using Quanotra.Payment.Engine.Queues;
using Quanotra.Payment.Model.Bvr;
using Quanotra.Payment.Storage.Exceptions;
using Quanotra.Payment.Storage.Store;

namespace Quanotra.Payment.Engine.Implementation.Queues
{
	/// <summary>
	/// Implementation of <see cref="IBvrQueue" />
	/// </summary>
	internal class BvrQueue : IBvrQueue
	{
		private readonly IStore Store;

		public BvrQueue()
		{
			// The store is resolved once per instance, so every call on this queue uses the same
			// store object.
			this.Store = InterfaceProvider.Provide<IStore>();
		}

		/// <summary>
		/// Add bvr notifications to the <see cref="BvrStatuses.Received" /> list.<para />
		/// Placing an already received bvr notification in this list a second time will have no effect.
		/// </summary>
		/// <param name="config">System config <see cref="IUserConfig" /></param>
		/// <param name="bvrNotifications">Any number of bvr notifications <see cref="IBvrNotification" /></param>
		/// <exception cref="EngineOperationException">Could not add element</exception>
		public void AddBvr(IUserConfig config, params IBvrNotification[] bvrNotifications)
		{
			var factory = InterfaceProvider.Provide<IBvrNotificationFactory>();
			foreach (var bvrNotification in bvrNotifications)
			{
				// Serialization happens outside the try block, so a factory failure is not wrapped
				// in an EngineOperationException.
				var json = factory.ExportToJson(bvrNotification);
				try
				{
					// The Identification is both the duplicate key and the stored element id; a
					// notification already acknowledged is skipped rather than put back into
					// Received.
					if (!this.BvrExists(config, bvrNotification.Identification))
					{
						this.Store.AddElementToQueue(config, "Bvr", BvrStatuses.Received.ToString(), bvrNotification.Identification, json);
					}
				}
				catch (StoreException ex)
				{
					// Notifications earlier in the array remain added when a later one fails;
					// there is no rollback.
					throw new EngineOperationException($"Could not add to the Received list the bvr with id {bvrNotification.Identification}", ex);
				}
			}
		}

		/// <summary>
		/// Move bvr notifications from the <see cref="BvrStatuses.Received" /> list to the <see cref="BvrStatuses.Acknowledged" /> list
		/// </summary>
		/// <param name="config">System config <see cref="IUserConfig" /></param>
		/// <param name="bvrIds">Any number of bvr notifications identifications</param>
		/// <exception cref="EngineOperationException">Could not move element</exception>
		public void SetBvrAcknowledged(IUserConfig config, params string[] bvrIds)
		{
			foreach (var bvrId in bvrIds)
			{
				try
				{
					// Ids are moved one at a time, so a failure leaves the earlier ids already in
					// Acknowledged.
					this.Store.ChangeElementStatus(config, "Bvr", bvrId, BvrStatuses.Received.ToString(), BvrStatuses.Acknowledged.ToString());
				}
				catch (StoreException ex)
				{
					throw new EngineOperationException($"Could not move the bvr with id {bvrId} from the Received to the Acknowledged list", ex);
				}
			}
		}

		/// <summary>
		/// Check in both lists of the bvr queue if the bvr notification does exist.
		/// </summary>
		/// <param name="config">System config <see cref="IUserConfig" /></param>
		/// <param name="bvrId">A bvr notification id</param>
		/// <returns><c>True</c> if the bvr notification does exist in any queue list, <c>false</c> otherwise</returns>
		public bool BvrExists(IUserConfig config, string bvrId)
		{
			// Short-circuit: the Acknowledged list is only queried when the id is not in Received.
			return this.Store.ElementDoesExistInQueue(config, "Bvr", BvrStatuses.Received.ToString(), bvrId) ||
				   this.Store.ElementDoesExistInQueue(config, "Bvr", BvrStatuses.Acknowledged.ToString(), bvrId);
		}

		/// <summary>
		/// Get all bvr notifications in the <see cref="BvrStatuses.Received" /> list.
		/// </summary>
		/// <param name="config">System config <see cref="IUserConfig" /></param>
		/// <returns>All <see cref="BvrStatuses.Received" /> bvr notifications <see cref="IBvrNotification" /></returns>
		public IEnumerable<IBvrNotification> GetNotAcknowledgedBvr(IUserConfig config)
		{
			// ToList forces the lazy iterator, so all Received entries are read and deserialized
			// here, not on later enumeration.
			return this.GetNotAcknowledgedBvrExpression(config).ToList();
		}

		private IEnumerable<IBvrNotification> GetNotAcknowledgedBvrExpression(IUserConfig config)
		{
			var factory = InterfaceProvider.Provide<IBvrNotificationFactory>();

			foreach (var bvrNotificationId in this.Store.GetAllElementsIdsFromQueue(config, "Bvr", BvrStatuses.Received.ToString()))
			{
				var json = this.Store.GetElementFromQueue(config, "Bvr", BvrStatuses.Received.ToString(), bvrNotificationId).Content;
				yield return factory.CreateFromJson(json);
			}
		}
	}
}

using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Model.Bvr;
using System.Collections.Generic;


namespace Quanotra.Payment.Engine.Queues
{
	/// <summary>
	/// Processing states for BVR objects held by IBvrQueue. AddBvr starts an entry here and
	/// SetBvrAcknowledged moves it on, while GetNotAcknowledgedBvr returns only the entries that
	/// have not yet reached Acknowledged.
	/// </summary>
	public enum BvrStatuses
	{
		/// <summary>
		/// Explicit values keep each state's number fixed if members are reordered, which matters
		/// if the number is what gets persisted.
		/// </summary>
		Received = 0,
		/// <summary>
		/// Only SetBvrAcknowledged on IBvrQueue leads to this state.
		/// </summary>
		Acknowledged = 1,
	}
}


namespace Quanotra.Payment.Engine.Queues
{
	/// <summary>
	/// Interface that defines a queue that stores references to BVR objects
	/// </summary>
	public interface IBvrQueue
	{
		/// <summary>
		/// Adds a series of BVR objects to the queue
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="bvrObjects">The collection of reference to BVR object that will be added</param>
		void AddBvr(IUserConfig config, params IBvrNotification[] bvrObjects);

		/// <summary>
		/// Sets a series of BVR objects to the status : Acknowledged
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="bvrIds">The series of BVR objects whose status will be changed</param>
		void SetBvrAcknowledged(IUserConfig config, params string[] bvrIds);

		/// <summary>
		/// Verifies whether a BVR object exists or not
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="bvrId">The id of the BVR object for which the existence is verified</param>
		/// <returns></returns>
		bool BvrExists(IUserConfig config, string bvrId);

		/// <summary>
		/// Gets the list of all BVR objects that are not yet acknowledged
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <returns></returns>
		IEnumerable<IBvrNotification> GetNotAcknowledgedBvr(IUserConfig config);
	}

}

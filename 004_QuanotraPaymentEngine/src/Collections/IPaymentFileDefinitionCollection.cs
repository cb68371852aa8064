using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Model.Payment;
using System.Collections.Generic;


namespace Quanotra.Payment.Engine.Collections
{
	/// <summary>
	/// Interface that defines a collection that stores payment file definitions
	/// </summary>
	public interface IPaymentFileDefinitionCollection
	{
		/// <summary>
		/// Adds a series of payment file definitions to the collection
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="paymentFileDefinitions">The collection of payment file definitions that will be added</param>
		void AddPaymentFileDefinitions(IUserConfig config, params IPaymentFileDefinition[] paymentFileDefinitions);

		/// <summary>
		/// Removes a series of payment file definitions from the collection
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="paymentFileDefinitionsIds">The series of payment file definitions that will be removed from the collection. The strings are the ids of the payment file definitions</param>
		void RemovePaymentFileDefinitions(IUserConfig config, params string[] paymentFileDefinitionsIds);

		/// <summary>
		/// Deletes all payment file definitions in the collection
		/// </summary>
		/// <param name="config">The global user config</param>
		void DeleteAllPaymentFileDefinitions(IUserConfig config);

		/// <summary>
		/// Gets the list of ids of all the payment file definitions in the collection
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <returns></returns>
		IEnumerable<string> GetPaymentFileDefinitionIds(IUserConfig config);

		/// <summary>
		/// Gets a payment file definition from the collection
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="paymentFileDefinitionId">The id of the payment file definition that will be returned</param>
		/// <returns></returns>
		IPaymentFileDefinition GetPaymentFileDefinition(IUserConfig config, string paymentFileDefinitionId);

		/// <summary>
		/// Verifies whether a payment file definition exists in the collection
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="paymentFileDefinitionId">The id of the payment file definition for which the existence is verified</param>
		/// <returns></returns>
		bool PaymentFileDefinitionExists(IUserConfig config, string paymentFileDefinitionId);
	}
}

namespace Quanotra.Payment.Api.Responses.Types
{
	/// <summary>
	/// Defines the type of a basic response. It can be correlated with the original
	/// command using the command identification.
	/// </summary>
	public interface IResponse
	{
		/// <summary>
		/// Gets the correlated command identification.
		/// </summary>
		/// <value>The command identification.</value>
		System.Guid CommandId { get; }

		/// <summary>
		/// Gets the type of the response.
		/// </summary>
		/// <value>The type of the response.</value>
		ResponseTypes Type { get; }
	}
}

namespace Quanotra.Payment.Api.Responses.Types
{
	/// <summary>
	/// Defines the type of an error response; it extends <see cref="IResponse"/> with
	/// an error code and an error message.
	/// </summary>
	public interface IErrorResponse : IResponse
	{
		/// <summary>
		/// Gets the error code.
		/// </summary>
		/// <value>The error code.</value>
		string Code { get; }

		/// <summary>
		/// Gets the error message.
		/// </summary>
		/// <value>The error message.</value>
		string Message { get; }
	}
}

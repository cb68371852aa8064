namespace Quanotra.Payment.Api.Responses.Types
{
	/// <summary>
	/// Defines the type of the response that ends a command's responses.
	/// </summary>
	public interface ICompletedResponse : IResponse
	{
	}
}

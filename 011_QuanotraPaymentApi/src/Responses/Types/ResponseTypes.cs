namespace Quanotra.Payment.Api.Responses.Types
{
	/// <summary>
	/// Defines the types of responses that can be found.
	/// </summary>
	public enum ResponseTypes
	{
		/// <summary>
		/// Completed ends a command's responses; Flux carries subscription data.
		/// </summary>
		Event,
		Completed,
		Error,
		Warning,
		Flux
	}
}

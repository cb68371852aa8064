namespace Quanotra.Payment.Api.Responses.Types
{
	/// <summary>
	/// Defines the type of a response corresponding to an event.
	/// </summary>
	public interface IEventResponse : IResponse
	{
		/// <summary>
		/// Payload of the event; its own Identification correlates it with the completion response.
		/// </summary>
		IEvent Event { get; }
	}
}

namespace Quanotra.Payment.Api.Responses.Types
{
	//Wrapper around an event... and a command identifier
	public interface IFluxResponse : IResponse
	{
		/// <summary>
		/// Carries the flux events together with the originating command.
		/// </summary>
		IFluxEvent FluxEvent { get; }
	}
}

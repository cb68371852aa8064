/*
 * Event response type handing over a mobile session from transmission.
 */
using Quanotra.Payment.Transmission.PostFinance;

namespace Quanotra.Payment.Api.Responses
{
	public interface IMobileSessionEvent : IEvent
	{
		IPostFinanceMobileSession Session { get; }
	}
}

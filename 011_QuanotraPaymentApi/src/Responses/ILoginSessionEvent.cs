/*
 * Event response type handing over a login session from transmission.
 */
using Quanotra.Payment.Transmission.Login;

namespace Quanotra.Payment.Api.Responses
{
	public interface ILoginSessionEvent : IEvent
	{
		ILoginSession Session { get; }
	}
}

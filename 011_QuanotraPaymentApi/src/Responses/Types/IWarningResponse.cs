/*
 * Response type listed in IFluxEvent.Warnings, adding a warning code and message text.
 */
namespace Quanotra.Payment.Api.Responses.Types
{
	using Codes;

	public interface IWarningResponse : IResponse
	{
		WarningCodes Code { get; }
		string Message { get; }
	}
}

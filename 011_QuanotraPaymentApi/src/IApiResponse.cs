/*
 * Pairs a response with a URL and a blocking flag.
 */
namespace Quanotra.Payment.Api
{
	using Responses.Types;

	public interface IApiResponse
	{
		string Url { get; }
		bool Blocking { get; }
		IResponse Response { get; }
	}
}

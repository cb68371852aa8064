/*
 * Exposes the API name and a version string, three digits by default.
 */
namespace Quanotra.Payment.Api
{
	public interface IApiInfo
	{
		string GetApiName();
		string GetApiVersion(int digits = 3);
	}
}

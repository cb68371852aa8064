namespace Quanotra.Payment.Api
{
	/// <summary>
	/// Defines the type of an object that's able to create an events-driven service.
	/// </summary>
	public interface IServiceFactory
	{
		/// <summary>
		/// Creates a service.
		/// </summary>
		/// <returns>An <see cref="IService"/> object.</returns>
		IService Create();

		/// <summary>
		/// Gets the underlying API name.
		/// </summary>
		/// <returns>The API name.</returns>
		string GetApiName();

		/// <summary>
		/// Gets the underlying API version, given the number of digits.
		/// </summary>
		/// <param name="digits">The digits</param>
		/// <returns>The API version</returns>
		string GetApiVersion(int digits = 3);
	}
}

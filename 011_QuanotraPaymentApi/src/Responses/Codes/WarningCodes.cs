/*
 * Warning codes that an IWarningResponse carries alongside its message text.
 */
namespace Quanotra.Payment.Api.Responses.Codes
{
	public enum WarningCodes
	{
		/// <summary>
		/// First member, so it is the enum's default value.
		/// </summary>
		Unknown,
		InvalidFileFormat,
		UserConnectionTimeout,
		FileNotTransmitted,
		SessionExpired,
		IncorrectPasscode,
		UnsetAccount,
		MissingElement
	}
}

namespace Quanotra.Payment.Api.Commands
{
	using Responses.Codes;
	using System;
	using Quanotra.Payment.Base.Config;

	/// <summary>
	/// Defines the type of a baisc command, which a uniaue identification.
	/// The unique identification can be used to correlate commands and responses.
	/// </summary>
	public interface ICommand
	{
		/// <summary>
		/// Gets the unique identification associated with this command.
		/// </summary>
		/// <value>The unique identification.</value>
		System.Guid Identification { get; }

		/// <summary>
		/// Gets the user configuration, which provides credentials and settings.
		/// </summary>
		/// <value>The user configuration.</value>
		IUserConfig UserConfig { get; }

		/// <summary>
		/// Gets the command type.
		/// </summary>
		/// <value>The command type.</value>
		CommandTypes Type { get; }
	}

	/// <summary>
	/// Kinds of files that can be fetched from the server, matching the Process and Get commands
	/// for status reports, notifications, statements and Bvrs.
	/// </summary>
	public enum ServerFiles
	{
		StatusReport,
		Notification,
		Statement,
		Bvr
	}
}

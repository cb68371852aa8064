/*
 * Wraps a failed command execution as a message plus an optional inner cause.
 */
namespace Quanotra.Payment.Api.Exceptions
{
	using System;

	public class CommandExecutionException : Exception
	{
		public CommandExecutionException(string message, Exception innerException = null)
			: base(message, innerException)
		{
		}
	}
}

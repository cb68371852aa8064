/*
 * Payment exception for failed command operations, tagged with the Api layer code and the name of
 * an Errors member.
 */
namespace Quanotra.Payment.Api.Exceptions
{
	using Quanotra.Payment.Base.Exceptions;
	using System;

	public class CommandOperationException : PaymentException
	{
		public CommandOperationException(string message, Errors code, Exception innerException = null)
			: base(message, LayerInfo.Code, "CommandOperation", code.ToString(), innerException)
		{
		}

		/// <summary>
		/// The chosen member's name is passed to the base as the error code, through ToString.
		/// </summary>
		public enum Errors
		{
			DtaPaymentAlreadyExists,
			DtaPaymentDebtorIbanError
		}
	}
}

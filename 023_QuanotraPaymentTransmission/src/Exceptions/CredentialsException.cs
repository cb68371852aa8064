/*
 * Reports missing login credentials as a PaymentException tagged with this layer's code and the
 * category "Credentials"; the chosen Errors member's name becomes the error code string.
 */
using Quanotra.Payment.Base.Exceptions;

namespace Quanotra.Payment.Transmission.Exceptions
{
  public class CredentialsException : PaymentException
  {
    public CredentialsException(string message, Errors code, System.Exception innerException = null)
      : base(message, LayerInfo.Code, "Credentials", code.ToString(), innerException) { }

    public enum Errors
    {
      MissingEFinanceNumber,
      MissingPassword,
    }
  }
}

/*
 * Raises transmission failures as a PaymentException under this layer's code with the category
 * "Transmission".
 */
using Quanotra.Payment.Base.Exceptions;

namespace Quanotra.Payment.Transmission.Exceptions
{
  public class TransmissionException : PaymentException
  {
    public TransmissionException(string message, Errors code, System.Exception innerException = null)
      : base(message, LayerInfo.Code, "Transmission", code.ToString(), innerException) { }

    /// <summary>
    /// The base constructor receives each member's name through ToString, so renaming a member
    /// changes the reported error code.
    /// </summary>
    public enum Errors
    {
      StatusCodeNotFound,
      InvalidStatusCode,
      ServiceBlocked,
      ProcessingError,
      UnsupportedStatusCode
    }
  }
}

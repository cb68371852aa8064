/*
 * Holds a message and an optional cause, and derives directly from System.Exception rather than
 * PaymentException.
 */
namespace Quanotra.Payment.Transmission.Exceptions
{
  public class LoginException : System.Exception
  {
    public LoginException(string message, System.Exception innerException = null)
      : base(message, innerException) { }
  }
}

/*
 * Has the same shape as LoginException: a System.Exception with a message and an optional inner
 * exception.
 */
namespace Quanotra.Payment.Transmission.Exceptions
{
  public class SessionExpiredException : System.Exception
  {
    public SessionExpiredException(string message, System.Exception innerException = null)
      : base(message, innerException) { }
  }
}

namespace Quanotra.Payment.Transmission.Login
{
  /// <summary>
  /// A session obtained from one of the signer's login paths, passed to every transmitter call.
  /// </summary>
  public interface ILoginSession
  {
  }
}

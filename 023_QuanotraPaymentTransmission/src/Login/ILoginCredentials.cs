namespace Quanotra.Payment.Transmission.Login
{
  /// <summary>
  /// Credentials made by ILoginCredentialsFactory and passed to the signer's first login step.
  /// </summary>
  public interface ILoginCredentials
  {
  }
}

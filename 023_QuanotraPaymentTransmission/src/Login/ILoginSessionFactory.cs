using Quanotra.Payment.Base.Utils;

namespace Quanotra.Payment.Transmission.Login
{
  /// <summary>
  /// Rebuilds a session from the JSON the client sends back.
  /// </summary>
  public interface ILoginSessionFactory : IJsonSerializable<ILoginSession>
  {
  }
}

namespace Quanotra.Payment.Transmission.PostFinance
{
  /// <summary>
  /// State between the two mobile login steps.
  /// </summary>
  public interface IPostFinanceMobileSession
  {
  }
}

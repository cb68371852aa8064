/*
 * Holds the layer code "Transmission", which this layer's exceptions pass to PaymentException.
 */
namespace Quanotra.Payment.Transmission
{
  public static class LayerInfo
  {
    public static readonly string Code = "Transmission";
  }
}

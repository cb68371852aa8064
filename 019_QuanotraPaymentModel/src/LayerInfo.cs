/*
 * Holds the layer name that AtomicPaymentException passes to PaymentException.
 */
namespace Quanotra.Payment.Model
{
    public static class LayerInfo
    {
        public static readonly string Code = "Model";
    }
}

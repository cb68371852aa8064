/*
 * Holds the layer code the engine's exceptions pass to PaymentException.
 */
namespace Quanotra.Payment.Engine
{
    public static class LayerInfo
    {
        public static readonly string Code = "Engine";
    }
}

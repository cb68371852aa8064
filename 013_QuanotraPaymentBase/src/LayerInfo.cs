/*
 * Holds the layer prefix "Base" that this layer's exceptions put at the front of their error
 * codes.
 */
namespace Quanotra.Payment.Base
{
    public static class LayerInfo
    {
        public static readonly string Code = "Base";
    }
}

/*
 * Holds the layer code "Storage" that this layer's payment exceptions pass to their base.
 */
namespace Quanotra.Payment.Storage
{
    public static class LayerInfo
    {
        public static readonly string Code = "Storage";
    }
}

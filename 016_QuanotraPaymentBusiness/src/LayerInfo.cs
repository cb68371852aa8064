/*
 * Holds the layer code "Business" that the four exception types here pass to their base
 * constructor.
 */
namespace Quanotra.Payment.Business
{
    public static class LayerInfo
    {
        public static readonly string Code = "Business";
    }
}

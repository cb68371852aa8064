/*
 * Holds the layer code that CommandOperationException passes to its PaymentException base.
 */
namespace Quanotra.Payment.Api
{
	public static class LayerInfo
	{
		public static readonly string Code = "Api";
	}
}

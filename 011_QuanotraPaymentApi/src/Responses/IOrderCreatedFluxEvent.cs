/*
 * Flux event carrying the full order info of a created order.
 */
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Api.Responses
{
	public interface IOrderCreatedFluxEvent : IFluxEvent
	{
		IOrderInfo OrderInfo { get; }
	}
}

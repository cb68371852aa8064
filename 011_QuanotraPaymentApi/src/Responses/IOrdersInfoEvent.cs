/*
 * Event response type carrying info records for a sequence of orders.
 */
using Quanotra.Payment.Model.Payment;

using System.Collections.Generic;

namespace Quanotra.Payment.Api.Responses
{
	public interface IOrdersInfoEvent : IEvent
	{
		IEnumerable<IOrderInfo> Orders { get; }
	}
}

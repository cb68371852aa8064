/*
 * Kinds of flux events: pending and order payment changes, order lifecycle steps, and
 * unsubscription.
 */
namespace Quanotra.Payment.Api.Responses
{
	public enum FluxEventTypes
	{
		PendingPaymentsAdded,
		PendingPaymentsRemoved,
		OrderPaymentsAdded,
		OrderPaymentsRemoved,
		OrderPaymentsChanged,
		OrderCreated,
		OrderAborted,
		OrderArchived,
		Unsubscribed
	}
}

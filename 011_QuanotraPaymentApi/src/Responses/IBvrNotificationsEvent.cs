/*
 * Event response type carrying a sequence of Bvr notifications.
 */
using Quanotra.Payment.Model.Bvr;

using System.Collections.Generic;

namespace Quanotra.Payment.Api.Responses
{
	public interface IBvrNotificationsEvent : IEvent
	{
		IEnumerable<IBvrNotification> Notifications { get; }
	}
}

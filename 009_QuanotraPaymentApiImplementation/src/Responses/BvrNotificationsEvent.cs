/*
 * Event of type BvrNotifications that carries a sequence of BVR notifications. Its identification
 * and type come from the Event base class.
 */
using System.Collections.Generic;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Model.Bvr;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    internal sealed class BvrNotificationsEvent : Event
    {
        public BvrNotificationsEvent(IEnumerable<IBvrNotification> notifications) : base(EventTypes.BvrNotifications)
        {
            this.Notifications = notifications;
        }

        public IEnumerable<IBvrNotification> Notifications { get; }
    }
}

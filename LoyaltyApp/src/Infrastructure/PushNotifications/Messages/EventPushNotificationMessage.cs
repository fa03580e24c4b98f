/*
 * Typed message for event notifications; it carries the event Guid read from the custom data entry
 * "Guid".
 */
using System;

namespace LoyaltyApp.Infrastructure.PushNotifications.Messages
{
    public class EventPushNotificationMessage : PushNotificationMessage
    {
        public EventPushNotificationMessage(OSNotification notification) : base(notification)
        {
            // Without that key, EventGuid keeps its default, Guid.Empty. A value that is not a
            // valid Guid string makes the constructor throw.
            if(notification.CustomData.ContainsKey("Guid"))
            {
                this.EventGuid = new Guid(notification.CustomData["Guid"].ToString());
            }
        }

        public Guid EventGuid { get; }
    }
}

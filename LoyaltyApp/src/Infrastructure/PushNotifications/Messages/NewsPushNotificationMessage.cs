/*
 * Push message for news that reads an optional Guid entry from the notification's custom data.
 */
using System;

namespace LoyaltyApp.Infrastructure.PushNotifications.Messages
{
    public class NewsPushNotificationMessage : PushNotificationMessage
    {
        public NewsPushNotificationMessage(OSNotification notification) : base(notification)
        {
            // Without a Guid key, NewsGuid stays Guid.Empty; a string that is not a valid GUID
            // makes the constructor throw.
            if (notification.CustomData.ContainsKey("Guid"))
                this.NewsGuid = new Guid(notification.CustomData["Guid"].ToString());
        }

        public Guid NewsGuid { get; }
    }
}

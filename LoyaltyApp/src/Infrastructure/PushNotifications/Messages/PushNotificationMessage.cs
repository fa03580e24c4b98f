/*
 * Defines the raw notification data (title, text and string key/value custom data) and the
 * abstract message base that copies its title and text. The typed messages extend that base with
 * values read from CustomData.
 */
using System.Collections.Generic;

namespace LoyaltyApp.Infrastructure.PushNotifications.Messages
{
    public abstract class PushNotificationMessage
    {
        public OSNotification RawNotification { get; }

        protected PushNotificationMessage(OSNotification notification)
        {
            RawNotification = notification;

            Title = notification.Title;
            Body = notification.Message;
        }

        public string Title { get; }
        public string Body { get; }
    }

    public class OSNotification
    {
        public OSNotification(string title, string message, IDictionary<string, string> customData)
        {
            this.Title = title;
            this.Message = message;
            this.CustomData = customData;
        }

        public string Title { get; }
        
        public string Message { get; }
        
        /// <summary>
        /// The typed messages look up their target GUID here under the "Guid" key.
        /// </summary>
        public IDictionary<string, string> CustomData { get; }

    }
}

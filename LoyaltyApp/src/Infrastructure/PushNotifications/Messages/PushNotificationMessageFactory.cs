/*
 * Builds push notification messages from raw notifications by looking up a creator function for
 * the message type. When no creator is registered, it falls back to a
 * DefaultPushNotificationMessage. Mappings start with only the Default entry and can be added,
 * replaced, removed or reset.
 */
using System;
using System.Collections.Generic;

namespace LoyaltyApp.Infrastructure.PushNotifications.Messages
{
    public class PushNotificationMessageFactory : IPushNotificationMessageFactory
    {
        //Default mapping.
        public Dictionary<PushNotificationMessageType, Func<OSNotification, PushNotificationMessage>> Mappings
            = new Dictionary<PushNotificationMessageType, Func<OSNotification, PushNotificationMessage>>
           {
               { PushNotificationMessageType.Default, DefaultNotification }
           };

        /// <summary>
        /// Returns a new lambda on each get; it serves both as the initial Default entry and as the
        /// fallback.
        /// </summary>
        private static Func<OSNotification, PushNotificationMessage> DefaultNotification
        {
            get
            {
                return (notification) => new DefaultPushNotificationMessage(notification);
            }
        }

        public PushNotificationMessage BuildMessage(PushNotificationMessageType notificationType, OSNotification notification)
        {
            // The fallback does not depend on the Default entry, so it still works after
            // ClearMapping has removed Default.
            return Mappings.ContainsKey(notificationType) ?
                this.Mappings[notificationType](notification) : DefaultNotification(notification);
        }

        public void SetMapping(PushNotificationMessageType notificationType, Func<OSNotification, PushNotificationMessage> creator)
        {
            this.Mappings[notificationType] = creator;
        }

        public void ClearMappings()
        {
            // A new dictionary replaces the old one rather than clearing it, restoring only the
            // Default entry.
            this.Mappings = new Dictionary<PushNotificationMessageType, Func<OSNotification, PushNotificationMessage>>
            {
                { PushNotificationMessageType.Default, DefaultNotification }
            };
        }

        public void ClearMapping(PushNotificationMessageType notificationTypeId)
        {
            this.Mappings.Remove(notificationTypeId);
        }

        /// <summary>
        /// Merges into the existing mappings: keys in the argument overwrite existing ones, and all
        /// other keys are kept.
        /// </summary>
        public void SetMappings(Dictionary<PushNotificationMessageType, Func<OSNotification, PushNotificationMessage>> mappings)
        {
            foreach (var map in mappings)
            {
                this.Mappings[map.Key] = map.Value;
            }
        }
    }
}

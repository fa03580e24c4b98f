/*
 * Contract for per-type creator functions that turn a raw OSNotification into a
 * PushNotificationMessage; mappings are set one at a time or in bulk and cleared one at a time or
 * all together, and BuildMessage uses the creator for a given type.
 */
using System;
using System.Collections.Generic;

namespace LoyaltyApp.Infrastructure.PushNotifications.Messages
{
    public interface IPushNotificationMessageFactory
    {
        void ClearMappings();
        void SetMapping(PushNotificationMessageType notificationType, Func<OSNotification, PushNotificationMessage> creator);
        void SetMappings(Dictionary<PushNotificationMessageType, Func<OSNotification, PushNotificationMessage>> mappings);
        void ClearMapping(PushNotificationMessageType notificationType);
        PushNotificationMessage BuildMessage(PushNotificationMessageType notificationType, OSNotification notification);
    }
}

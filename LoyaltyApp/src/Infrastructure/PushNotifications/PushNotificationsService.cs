/*
 * Routes incoming notifications to subscribed handlers. Configure loads the type-to-mapper
 * mappings into the message factory and subscribes the handlers from the configuration.
 * PushNotificationReceived reads the numeric type id from the notification's custom data, picks
 * the handler registered for that type or else a Default one, has the factory build the message,
 * and passes it on marked as Received or Opened. The handler list is shared between Subscribe,
 * Unsubscribe and the dispatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LoyaltyApp.Infrastructure.PushNotifications.Messages;
using Xamarin.Forms;

namespace LoyaltyApp.Infrastructure.PushNotifications
{
    public class PushNotificationsService : IPushNotificationsService
    {
        /// <summary>
        /// Key in CustomData whose value is the numeric message type id.
        /// </summary>
        private const string NotificationMessageTypeIdAdditionalDataKey = "notificationmessagetypeid";
        private const string NotificationTitleAdditionalDataKey = "notificationtitle";
        private const string NotificationMessageAdditionalDataKey = "notificationmessage";
        private readonly IPushNotificationMessageFactory _PushNotificationMessageFactory;
        private readonly List<IPushNotificationHandler> _Handlers = new List<IPushNotificationHandler>();

        public PushNotificationsService(IPushNotificationMessageFactory pushNotificationMessageFactory)
        {
            _PushNotificationMessageFactory = pushNotificationMessageFactory;
        }

        public void PushNotificationReceived(OSNotification notification, bool openedFromBackground)
        {
            try
            {
                // A notification without the type key is treated as Default.
                PushNotificationMessageType notificationType = PushNotificationMessageType.Default;
                if (notification.CustomData.ContainsKey(NotificationMessageTypeIdAdditionalDataKey))
                {
                    var typeStr = notification.CustomData[NotificationMessageTypeIdAdditionalDataKey];
                    // A value of "3" becomes (PushNotificationMessageType)3. A non-numeric value
                    // makes Convert.ToInt32 throw, which the catch below handles.
                    notificationType = (PushNotificationMessageType)Convert.ToInt32(typeStr);
                }
                // If two handlers are registered for the same type, SingleOrDefault throws; the
                // catch swallows that and the notification is not processed.
                var handler = _Handlers.SingleOrDefault(x => x.NotificationType == notificationType);
                if (handler == null)
                {
                    handler = _Handlers.Where(x => x.NotificationType == PushNotificationMessageType.Default).FirstOrDefault();
                }
                if(handler != null)
                {
                    // The factory is given the type read from the data, not the type of the
                    // handler that was picked.
                    var message = _PushNotificationMessageFactory.BuildMessage(notificationType, notification);
                    // The returned task is not awaited, so this method returns once Process
                    // reaches its first await.
                    handler.Process(message, openedFromBackground ? PushNotificationAction.Opened : PushNotificationAction.Received);
                }                
            }
            catch (Exception ex)
            {
                // Every failure ends here: the stack trace goes to the console and, with a
                // debugger attached, execution breaks. Nothing is rethrown, so the caller never
                // sees the error.
                System.Console.WriteLine(ex.StackTrace);
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    System.Diagnostics.Debugger.Break();
                }
            }
        }

        public PushNotificationSubscription Subscribe(IPushNotificationHandler handler)
        {
            // There is no duplicate check, so the same handler subscribed twice appears twice in
            // the list.
            _Handlers.Add(handler);
            return new PushNotificationSubscription(handler);
        }

        public void Unsubscribe(PushNotificationSubscription subscription)
        {
            // List.Remove removes only the first matching entry.
            _Handlers.Remove(subscription.Handler);
        }

        public void Configure(PushNotificationsServiceConfiguration configuration)
        {
            // Mappings are cleared before they are set, so no mapping from an earlier call stays.
            // Handlers are added without clearing the list, however.
            _PushNotificationMessageFactory.ClearMappings();
            _PushNotificationMessageFactory.SetMappings(configuration.MessagesMappings);
            foreach (IPushNotificationHandler handler in configuration.MessageHandlers)
            {
                Subscribe(handler);
            }
        }
    }
}

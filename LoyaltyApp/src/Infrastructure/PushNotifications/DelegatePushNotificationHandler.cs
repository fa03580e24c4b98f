/*
 * Turns a delegate into a typed push handler. The constructor stores the notification type and the
 * function, and Process passes the message and action straight to that function and returns its
 * task unchanged.
 */
using System;
using System.Threading.Tasks;
using LoyaltyApp.Infrastructure.PushNotifications.Messages;

namespace LoyaltyApp.Infrastructure.PushNotifications
{
    public class DelegatePushNotificationHandler<TNotification> : PushNotificationHandler<TNotification>
        where TNotification : PushNotificationMessage
    {
        private readonly Func<TNotification, PushNotificationAction, Task> _Handler;

        public DelegatePushNotificationHandler(PushNotificationMessageType notificationType, Func<TNotification, PushNotificationAction, Task> handler) : base(notificationType)
        {
            _Handler = handler;
        }

        public override Task Process(TNotification notification, PushNotificationAction action)
        {
            return _Handler.Invoke(notification, action);
        }
    }
}

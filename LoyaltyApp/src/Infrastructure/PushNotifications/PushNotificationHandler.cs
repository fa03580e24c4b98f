/*
 * Base class for typed handlers. The explicit interface Process lets the service call every
 * handler through the non-generic interface, and it downcasts the message to the handler's own
 * type before calling the abstract typed Process.
 */
using System.Threading.Tasks;
using LoyaltyApp.Infrastructure.PushNotifications.Messages;

namespace LoyaltyApp.Infrastructure.PushNotifications
{
    public abstract class PushNotificationHandler<TNotificationMessage> : IPushNotificationHandler where TNotificationMessage : PushNotificationMessage
    {
        public PushNotificationMessageType NotificationType { get; }

        protected PushNotificationHandler(PushNotificationMessageType notificationType)
        {
            this.NotificationType = notificationType;
        }

        Task IPushNotificationHandler.Process(PushNotificationMessage message, PushNotificationAction action)
        {
            // The "as" cast gives null when the message is of another type, so the subclass gets
            // null rather than an exception.
            return this.Process(message as TNotificationMessage, action);
        }

        public abstract Task Process(TNotificationMessage message, PushNotificationAction action);
    }
}

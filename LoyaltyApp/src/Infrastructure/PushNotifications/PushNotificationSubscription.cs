/*
 * Token returned by Subscribe that holds the handler, so Unsubscribe can remove that same handler.
 */
namespace LoyaltyApp.Infrastructure.PushNotifications
{
    public class PushNotificationSubscription
    {
        public IPushNotificationHandler Handler { get; }

        public PushNotificationSubscription(IPushNotificationHandler handler)
        {
            this.Handler = handler;
        }
    }
}

/*
 * Entry point for incoming OSNotifications, with a flag for being opened from the background;
 * handlers subscribe and get back a token to unsubscribe with, and Configure applies the service
 * settings.
 */
using LoyaltyApp.Infrastructure.PushNotifications.Messages;

namespace LoyaltyApp.Infrastructure.PushNotifications
{
	public interface IPushNotificationsService
	{
		void PushNotificationReceived(OSNotification notification, bool openedFromBackground);
		PushNotificationSubscription Subscribe(IPushNotificationHandler handler);
		void Unsubscribe(PushNotificationSubscription subscription);
		void Configure(PushNotificationsServiceConfiguration configuration);
	}
}

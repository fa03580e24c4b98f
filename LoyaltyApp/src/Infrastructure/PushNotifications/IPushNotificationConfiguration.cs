/*
 * Pairs a push message type with a mapper from a raw OSNotification to a message, and with a
 * handler; the non-generic base members let configurations for different message types be held in
 * one collection.
 */
using LoyaltyApp.Infrastructure.PushNotifications.Messages;

namespace LoyaltyApp.Infrastructure.PushNotifications
{
	public interface IPushNotificationConfiguration
	{
		PushNotificationMessageType Type { get; set; }
		PushNotificationMessage MapBase(OSNotification rawNotification);
		IPushNotificationHandler HandlerBase();
	}

	public interface IPushNotificationConfiguration<T> : IPushNotificationConfiguration where T : PushNotificationMessage
	{
		T Map(OSNotification rawNotification);
		DelegatePushNotificationHandler<T> Handler();
	}
}

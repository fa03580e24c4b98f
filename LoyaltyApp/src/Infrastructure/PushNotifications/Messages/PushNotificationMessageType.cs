/*
 * Kinds of push notification message: default, offer, punch card, event, news.
 */
namespace LoyaltyApp.Infrastructure.PushNotifications.Messages
{
	public enum PushNotificationMessageType
	{
		Default,
		NewOffer,
		PunchCard,
		Event,
		News
	}
}

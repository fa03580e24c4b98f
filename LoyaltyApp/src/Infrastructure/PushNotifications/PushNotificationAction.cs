/*
 * Whether a push notification was just received or opened by the user.
 */
namespace LoyaltyApp.Infrastructure.PushNotifications
{
	public enum PushNotificationAction
	{
		Received,
		Opened
	}
}

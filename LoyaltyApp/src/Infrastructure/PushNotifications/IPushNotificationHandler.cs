/*
 * Handles messages of one NotificationType, and is told whether each notification was received or
 * opened.
 */
using LoyaltyApp.Infrastructure.PushNotifications.Messages;
using System.Threading.Tasks;

namespace LoyaltyApp.Infrastructure.PushNotifications
{
	public interface IPushNotificationHandler
	{
		PushNotificationMessageType NotificationType { get; }
		Task Process(PushNotificationMessage message, PushNotificationAction action);
	}
}

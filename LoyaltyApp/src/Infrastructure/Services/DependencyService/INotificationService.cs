/*
 * Platform service with a single call that resets the notification number.
 */
namespace LoyaltyApp.Infrastructure.Services.DependencyService
{
	public interface INotificationService
	{
		void ResetNotificationNumber();
	}
}

/*
 * Enumerates the four calendar choices available for calendar synchronization.
 */
namespace LoyaltyApp.Content.CalendarSynchronization
{
	public enum CalendarSynchronizationOption
	{
		Outlook,
		Gmail,
		Apple,
		Calendar
	}
}

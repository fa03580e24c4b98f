/*
 * Contract for an analytics backend with an IsEnabled flag and an Initialize call, plus methods
 * that record the user, custom dimensions, screen views, events, and transactions with price,
 * quantity, coupon and currency.
 */
namespace LoyaltyApp.Infrastructure.Analytics
{
	public interface IAnalyticsService
	{
		bool IsEnabled { get; }
		void Initialize();
		void SetUser(string identifier);
		void SetCustomDimension(int key, string value);
		void LogViewDisplayed(string name);
		void LogEvent(string name, string category, string eventName, string eventData);
		void LogTransaction(string transactionID, string name, string category, double price, double quantity, string couponCode, string currencyCode);
	}
}

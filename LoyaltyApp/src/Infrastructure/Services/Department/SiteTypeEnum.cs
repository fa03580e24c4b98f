/*
 * Site types; online booking is the only one, valued 0.
 */
namespace LoyaltyApp.Infrastructure.Services.Department
{
	public enum SiteTypeEnum
	{
		OnlineBooking = 0
	}
}

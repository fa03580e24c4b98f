/*
 * A commercial is either a discount or a voucher.
 */
namespace LoyaltyApp.Infrastructure.Services.Commercial
{
	public enum CommercialType
	{
		Discount,
		Voucher
	}
}

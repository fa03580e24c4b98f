/*
 * Names the app's content modules; each member carries a fixed GUID string in a ModuleIdentifier
 * attribute, giving it an identity independent of its position in the enum.
 */
namespace LoyaltyApp.Content.Main
{
	public enum ModuleType
	{
		[ModuleIdentifier("729C1EDD-C4A5-4361-A3D5-DB18435D0DDD")]
		NewsAndEvents,

		[ModuleIdentifier("54EB49CA-FD31-4EAA-B022-34D31191561C")]
		OffersAndDeals,

		[ModuleIdentifier("BFA6F81C-B9A0-491C-955B-06F4B97D306B")]
		PunchCards,

		[ModuleIdentifier("42B67695-5A6B-48F8-810A-F6F4FD6200D1")]
		AboutUs,

		[ModuleIdentifier("88D8124C-7D59-4B1F-AE29-19CAF9AADC5B")]
		ExorLive,

		[ModuleIdentifier("170A3497-A826-4574-B9A2-E258AEBEF906")]
		CalendarSynchronization,

		[ModuleIdentifier("1C266831-7F3B-4C3A-A57B-DB9A0BDDB6FE")]
		Bookings
	}
}

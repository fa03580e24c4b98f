/*
 * Result of a connectivity check: fine, no internet, or server unreachable.
 */
namespace LoyaltyApp.Infrastructure.Configuration
{
    public enum ServerState
    {
        OK,
        InternetConnectionMising,
		ServerNotReachable
	}
}

/*
 * Lets a page navigate asynchronously to the item identified by a GUID.
 */
using System;
using System.Threading.Tasks;

namespace LoyaltyApp.Infrastructure.PushNotifications
{
	public interface IPageNotification
	{
		public Task GoToItem(Guid guid);
	}
}

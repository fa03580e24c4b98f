/*
 * Checks that PushNotificationMessageFactory maps a notification type to its own message class
 * only while mappings are loaded. With no mappings, and again after they are cleared, every type
 * gives the default message. With the default configuration's mappings, each listed type gets its
 * class, and a value with no mapping still falls back to the default.
 */
using System;
using System.Collections.Generic;
using LoyaltyApp.Infrastructure.PushNotifications;
using LoyaltyApp.Infrastructure.PushNotifications.Messages;
using Xunit;

namespace LoyaltyApp.Tests.Rules
{
	/// <summary>
	/// PushNotificationMessageFactory's choice of message by type (job 34).
	/// </summary>
	public class PushTests
	{
		[Theory]
		[InlineData(PushNotificationMessageType.Default, typeof(DefaultPushNotificationMessage))]
		[InlineData(PushNotificationMessageType.NewOffer, typeof(NewOfferPushNotificationMessage))]
		[InlineData(PushNotificationMessageType.PunchCard, typeof(PunchCardPushNotificationMessage))]
		[InlineData(PushNotificationMessageType.Event, typeof(EventPushNotificationMessage))]
		[InlineData(PushNotificationMessageType.News, typeof(NewsPushNotificationMessage))]
		[InlineData((PushNotificationMessageType)9, typeof(DefaultPushNotificationMessage))]
		public void FactoryBuildsTheMessageOfItsTypeOrTheDefault(PushNotificationMessageType type, Type message)
		{
			var notification = new OSNotification("Free game", "Tap to see", new Dictionary<string, string> { ["Guid"] = "c0000000-0000-4000-8000-000000000002" });
			var factory = new PushNotificationMessageFactory();
			Assert.IsType<DefaultPushNotificationMessage>(factory.BuildMessage(type, notification));

			// Loads the default configuration's MessagesMappings; the row for
			// (PushNotificationMessageType)9, a value without a mapping, still expects
			// DefaultPushNotificationMessage.
			factory.SetMappings(PushNotificationsServiceConfiguration.Default.MessagesMappings);
			Assert.IsType(message, factory.BuildMessage(type, notification));

			factory.ClearMappings();
			Assert.IsType<DefaultPushNotificationMessage>(factory.BuildMessage(type, notification));
		}
	}
}

/*
 * Holds the type-to-mapper dictionary and the handler list that PushNotificationsService.Configure
 * consumes. Default is built lazily: it resolves five typed configurations from the TinyIoC
 * container and, for each one, registers its MapBase as the mapper for its Type and adds one
 * handler from HandlerBase.
 */
using System;
using System.Collections.Generic;
using LoyaltyApp.Infrastructure.PushNotifications.Messages;
using TinyIoC;

namespace LoyaltyApp.Infrastructure.PushNotifications
{
    public class PushNotificationsServiceConfiguration
    {
        /// <summary>
        /// The field is readonly but the dictionary stays mutable, so mappings can still be added
        /// before the configuration is passed to Configure.
        /// </summary>
        public readonly Dictionary<PushNotificationMessageType, Func<OSNotification, PushNotificationMessage>> MessagesMappings = new Dictionary<PushNotificationMessageType, Func<OSNotification, PushNotificationMessage>>();
        public readonly IList<IPushNotificationHandler> MessageHandlers = new List<IPushNotificationHandler>();

        private static PushNotificationsServiceConfiguration _Default;
        /// <summary>
        /// Built on the first get; later reads return the same instance.
        /// </summary>
        public static PushNotificationsServiceConfiguration Default
        {
            get
            {
                if (_Default == null)
                {
                    _Default = GetDefault();
                }
                return _Default;
            }
        }

        public PushNotificationsServiceConfiguration() { }

        private static PushNotificationsServiceConfiguration GetDefault()
        {
            var config = new PushNotificationsServiceConfiguration();            
            var configs = GetDefaultConfigs();
            foreach (var item in configs)
            {
                // Dictionary.Add throws ArgumentException if two configurations report the same
                // Type.
                config.MessagesMappings.Add(item.Type, item.MapBase);
                // HandlerBase is called once per configuration here, so each handler instance is
                // created at this point and reused afterwards.
                config.MessageHandlers.Add(item.HandlerBase());
            }
            return config;
        }

        private static List<IPushNotificationConfiguration> GetDefaultConfigs()
        {
            return new List<IPushNotificationConfiguration>
            {
                TinyIoCContainer.Current.Resolve<DefaultPushNotificationConfiguration>(),
                TinyIoCContainer.Current.Resolve<NewOfferPushNotificationConfiguration>(),
                TinyIoCContainer.Current.Resolve<PunchCardPushNotificationConfiguration>(),
                TinyIoCContainer.Current.Resolve<EventPushNotificationConfiguration>(),
                TinyIoCContainer.Current.Resolve<NewsPushNotificationConfiguration>()                

            };
        }       
    }
}

/*
 * Pairs each notification type with a mapper, which turns a raw OSNotification into a typed
 * message, and with the handler that processes that message. The non-generic base exposes MapBase
 * and HandlerBase, so a list of mixed configurations can be walked without knowing T. The generic
 * class forwards those calls to the typed Map and Handler that each subclass supplies. Type is set
 * from the constructor argument.
 */
using System;
using System.Threading.Tasks;
using Android.OS;
using LoyaltyApp.Infrastructure.PushNotifications.Messages;

namespace LoyaltyApp.Infrastructure.PushNotifications
{
    public abstract class BasePushNotificationConfiguration : IPushNotificationConfiguration
    {
        public abstract PushNotificationMessageType Type { get; set; }     
        public abstract PushNotificationMessage MapBase(OSNotification rawNotification);
        public abstract IPushNotificationHandler HandlerBase();
    }

    public abstract class BasePushNotificationConfiguration<T> : BasePushNotificationConfiguration, IPushNotificationConfiguration<T>
        where T : PushNotificationMessage
    {
        public override PushNotificationMessageType Type { get; set; }

        public BasePushNotificationConfiguration(PushNotificationMessageType type)
        {
            this.Type = type;
        }

        /// <summary>
        /// Creates a Handler on a thread-pool thread, bound to the main looper, and posts the
        /// action to it so that the action runs on the UI thread. The returned task completes once
        /// the post is queued, not when the action has finished.
        /// </summary>
        protected static async Task InvokeUISafe(Action process)
        {
            await Task.Run(() =>
            {
                using (var handler = new global::Android.OS.Handler(Looper.MainLooper))
                {
                    handler.Post(process);
                }
            });
        }

        public abstract DelegatePushNotificationHandler<T> Handler();
        public abstract T Map(OSNotification rawNotification);

        public override PushNotificationMessage MapBase(OSNotification rawNotification)
        {
            return Map(rawNotification);
        }

        public override IPushNotificationHandler HandlerBase()
        {
            return Handler();
        }
    }
}

/*
 * Defines the fallback message, which adds nothing to the base message, and its configuration. Map
 * wraps the raw notification. Handler returns a delegate handler whose processing shows the
 * message title and body in a popup page on the UI thread.
 */
using System.Threading.Tasks;
using MelreVio.App.Content.ContentPages;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace LoyaltyApp.Infrastructure.PushNotifications.Messages
{
    public class DefaultPushNotificationMessage : PushNotificationMessage
    {
        public DefaultPushNotificationMessage(OSNotification notification) : base(notification)
        {
        }
    }


    public class DefaultPushNotificationConfiguration : BasePushNotificationConfiguration<DefaultPushNotificationMessage>
    {
        public DefaultPushNotificationConfiguration() : base(PushNotificationMessageType.Default)
        {
        }

        /// <summary>
        /// The action argument is not read, so the same popup appears whether the notification was
        /// received or opened.
        /// </summary>
        private static async Task OnDefaultMessageProcess(DefaultPushNotificationMessage message, PushNotificationAction action)
        {
            await InvokeUISafe(async () =>
            {
                // The view model is given the title and body from the message and no action
                // buttons.
                var page = new PushNotificationPopupPage()
                {
                    BindingContext = new PushNotificationPopupViewModel
                    {
                        Title = message.Title,
                        Body = message.Body,
                        Icon = "Icon",
                        ActionButtons = null
                    }
                };

                // Open popups are removed before the push, so the new popup replaces whatever is
                // on the popup stack instead of stacking on top of it.
                if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAllPopupAsync();
                }
                      
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PushPopupAsync(page);
            });
        }


        public override DelegatePushNotificationHandler<DefaultPushNotificationMessage> Handler()
        {
            return new DelegatePushNotificationHandler<DefaultPushNotificationMessage>(Type, OnDefaultMessageProcess);
        }

        public override DefaultPushNotificationMessage Map(OSNotification rawNotification)
        {
            return new DefaultPushNotificationMessage(rawNotification);
        }       
    }
}

/*
 * Turns raw notifications of the new-offer type into messages carrying an offer GUID and reacts to
 * them. Map builds the message, and Handler binds OnNewOfferMessageProcess to the configured Type.
 * When a notification is received, any open popups are replaced by one whose Open button navigates
 * to the offer. When the user opens the notification, navigation happens at once or is queued
 * until the main page exists.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelreVio.App.Content.ContentPages;
using MelreVio.App.Content.Mvvm;
using MelreVio.App.Core.CustomDebugging;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;

namespace LoyaltyApp.Infrastructure.PushNotifications.Messages
{
    public class NewOfferPushNotificationMessage : PushNotificationMessage
    {
        public NewOfferPushNotificationMessage(OSNotification notification) : base(notification)
        {
            // If the key is absent, CommercialGuid keeps its default value. A value that is not a
            // GUID string makes the Guid constructor throw FormatException.
            if (notification.CustomData.ContainsKey("Guid"))
            {
                CommercialGuid = new Guid(notification.CustomData["Guid"]);
            }
        }

        /// <summary>
        /// Guid.Empty unless the payload has a Guid entry; both navigation paths pass it on as is.
        /// </summary>
        public Guid CommercialGuid { get; }
    }

    public class NewOfferPushNotificationConfiguration : BasePushNotificationConfiguration<NewOfferPushNotificationMessage>
    {
        public NewOfferPushNotificationConfiguration() : base(PushNotificationMessageType.NewOffer)
        {
        }

        /// <summary>
        /// Runs as the popup's Open action and does nothing for any object other than this popup
        /// view model type. Being async void, any exception it throws is not returned to its
        /// caller.
        /// </summary>
        private static async void OpenCommand(object bindingContext)
        {
            if (bindingContext is PushNotificationPopupViewModel<NewOfferPushNotificationMessage> args)
            {
                CustomDebug.WriteLine("Opened In-App", "PushNotificationsServiceConfiguration", "OnNewOfferMessageProcess");

                // IsWorking is set and never cleared here, so repeated taps navigate at most once
                // per popup.
                if (bindingContext is PushNotificationPopupViewModel<NewOfferPushNotificationMessage> viewModel && !viewModel.IsWorking)
                {
                    viewModel.IsWorking = true;

                    // When MainPage is not a Content.Main.MainPage, the null-conditional call
                    // yields null and the completed task keeps the await from throwing. Navigation
                    // runs before the popups are closed.
                    await ((Application.Current.MainPage as Content.Main.MainPage)?.GoToCommercial(args.CommandParameter.CommercialGuid) ?? Task.CompletedTask);

                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                    {
                        await Application.Current.MainPage.Navigation.PopAllPopupAsync();
                    }
                }
            }
        }

        private static async Task OnNewOfferMessageProcess(NewOfferPushNotificationMessage message, PushNotificationAction action)
        {
            switch (action)
            {
                case PushNotificationAction.Received:
                    CustomDebug.WriteLine("Received", "PushNotificationsServiceConfiguration", "OnNewOfferMessageProcess");

                    // The popup and its view model are built before InvokeUISafe; only the
                    // navigation steps run inside it.
                    var popup = new PushNotificationPopupPage();

                    var vm = new PushNotificationPopupViewModel<NewOfferPushNotificationMessage>
                    {
                        Title = message.Title,
                        Body = message.Body,
                        Icon = "Icon",
                        CommandParameter = message,
                        ActionButtons = new List<UICommand>
                        {
                            new UICommand("Open", OpenCommand),
                        }
                    };

                    popup.BindingContext = vm;

                    await InvokeUISafe(async () =>
                    {
                        // Clearing the stack first makes a new notification replace whatever popup
                        // is showing instead of stacking on top of it.
                        if (PopupNavigation.Instance.PopupStack.Count > 0)
                        {
                            await Application.Current.MainPage.Navigation.PopAllPopupAsync();
                        }

                        await Application.Current.MainPage.Navigation.PushPopupAsync(popup, animate: false);
                    });

                    break;

                case PushNotificationAction.Opened:
                    CustomDebug.WriteLine("Opened", "PushNotificationsServiceConfiguration", "OnNewOfferMessageProcess");
                    
                    // A tap that cold-starts the app arrives before MainPage exists, so navigation
                    // is queued in App.AfterInitializationAction. Only one action is kept; a
                    // later tap replaces it.
                    if (Application.Current.MainPage is Content.Main.MainPage mainPage)
                    {
                        await mainPage.GoToCommercial(message.CommercialGuid);
                    }
                    else
                    {
                        App.AfterInitializationAction =
                            async () => await (Application.Current.MainPage as Content.Main.MainPage)?.GoToCommercial(message.CommercialGuid);
                    }

                    break;
            }
        }

        public override DelegatePushNotificationHandler<NewOfferPushNotificationMessage> Handler()
        {
            // Pairs the message type given to the base constructor, NewOffer, with the processing
            // method.
            return new DelegatePushNotificationHandler<NewOfferPushNotificationMessage>(Type, OnNewOfferMessageProcess);
        }

        public override NewOfferPushNotificationMessage Map(OSNotification rawNotification)
        {
            return new NewOfferPushNotificationMessage(rawNotification);
        }
    }
}

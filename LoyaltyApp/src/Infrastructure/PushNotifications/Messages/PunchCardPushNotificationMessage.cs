/*
 * Converts punch-card push notifications into messages holding a punch card GUID and reacts to
 * them in two ways. On receipt it shows a single popup whose Open button navigates to the punch
 * card and then closes the popups. On open it navigates directly, or stores the navigation in
 * App.AfterInitializationAction when the main page is not yet in place. Map and Handler are the
 * two overrides that connect it to the base configuration.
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
    public class PunchCardPushNotificationMessage : PushNotificationMessage
    {
        public PunchCardPushNotificationMessage(OSNotification notification) : base(notification)
        {
            // Without a Guid entry, PunchCardGuid stays Guid.Empty; text that is not a GUID makes
            // the Guid constructor throw FormatException.
            if (notification.CustomData.ContainsKey("Guid"))
            {
                PunchCardGuid = new Guid(notification.CustomData["Guid"]);
            }
        }

        public Guid PunchCardGuid { get; }
    }

    public class PunchCardPushNotificationConfiguration : BasePushNotificationConfiguration<PunchCardPushNotificationMessage>
    {
        public PunchCardPushNotificationConfiguration() : base(PushNotificationMessageType.PunchCard)
        {
        }

        /// <summary>
        /// Runs from the popup's Open button; being async void, an exception here is not surfaced
        /// to its caller.
        /// </summary>
        private static async void OpenCommand(object bindingContext)
        {
            if (bindingContext is PushNotificationPopupViewModel<PunchCardPushNotificationMessage> args)
            {
                CustomDebug.WriteLine("Opened In-App", "PushNotificationsServiceConfiguration", "OnPunchCardMessageProcess");

                if (bindingContext is PushNotificationPopupViewModel<PunchCardPushNotificationMessage> vm && !vm.IsWorking)
                {
                    // IsWorking is set and never reset here, so a second tap on the same popup
                    // does nothing.
                    vm.IsWorking = true;

                    // The ?? fallback avoids awaiting null when MainPage is not a
                    // Content.Main.MainPage; navigation starts before the popups are closed.
                    await ((Application.Current.MainPage as Content.Main.MainPage)?.GoToPunchCard(args.CommandParameter.PunchCardGuid) ?? Task.CompletedTask);

                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                    {
                        await Application.Current.MainPage.Navigation.PopAllPopupAsync();
                    }
                }
            }
        }

        private static async Task OnPunchCardMessageProcess(PunchCardPushNotificationMessage message, PushNotificationAction action)
        {
            switch (action)
            {
                case PushNotificationAction.Received:
                    CustomDebug.WriteLine("Received", "PushNotificationsServiceConfiguration", "OnPunchCardMessageProcess");

                    var popup = new PushNotificationPopupPage();

                    var vm = new PushNotificationPopupViewModel<PunchCardPushNotificationMessage>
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

                    // Only the popup navigation runs through InvokeUISafe; the view model is built
                    // before it.
                    await InvokeUISafe(async () =>
                    {
                        if (PopupNavigation.Instance.PopupStack.Count > 0)
                        {
                            await Application.Current.MainPage.Navigation.PopAllPopupAsync();
                        }

                        await Application.Current.MainPage.Navigation.PushPopupAsync(popup, animate: false);
                    });

                    break;

                case PushNotificationAction.Opened:
                    CustomDebug.WriteLine("Opened", "PushNotificationsServiceConfiguration", "OnPunchCardMessageProcess");
                    
                    // Any page other than Content.Main.MainPage, not just a loading page, causes
                    // the navigation to be queued, and a later notification overwrites the queued
                    // action.
                    if (Application.Current.MainPage is Content.Main.MainPage mainPage)
                    {
                        await mainPage.GoToPunchCard(message.PunchCardGuid);
                    }
                    else
                    {
                        App.AfterInitializationAction =
                            async () => await (Application.Current.MainPage as Content.Main.MainPage)?.GoToPunchCard(message.PunchCardGuid);
                    }

                    break;
            }
        }

        public override DelegatePushNotificationHandler<PunchCardPushNotificationMessage> Handler()
        {
            // Pairs the PunchCard message type set in the constructor with the processing method.
            return new DelegatePushNotificationHandler<PunchCardPushNotificationMessage>(Type, OnPunchCardMessageProcess);
        }

        public override PunchCardPushNotificationMessage Map(OSNotification rawNotification)
        {
            return new PunchCardPushNotificationMessage(rawNotification);
        }
    }
}

/*
 * Handles event push notifications. It maps a raw OSNotification to an
 * EventPushNotificationMessage and supplies a handler that reacts to each action. A received
 * notification is shown as an in-app popup with an Open button, and that button's command
 * navigates to the event and then closes the popups. An opened notification navigates straight to
 * the event, or defers that navigation to App.AfterInitializationAction when the current main page
 * is not the app's MainPage. Both paths end in MainPage.GoToEventOrNews with the message's
 * EventGuid.
 */
using MelreVio.App.Content.ContentPages;
using MelreVio.App.Content.Mvvm;
using MelreVio.App.Core.CustomDebugging;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LoyaltyApp.Infrastructure.PushNotifications.Messages
{
    public class EventPushNotificationConfiguration : BasePushNotificationConfiguration<EventPushNotificationMessage>
    {
        public EventPushNotificationConfiguration() : base(PushNotificationMessageType.Event)
        {
        }

        /// <summary>
        /// Runs when the popup's Open button is tapped, with the popup's view model as the binding
        /// context; any other binding context is ignored.
        /// </summary>
        private static async void OpenCommand(object bindingContext)
        {
            if (bindingContext is PushNotificationPopupViewModel<EventPushNotificationMessage> viewModel)
            {
                CustomDebug.WriteLine("Opened In-App", "PushNotificationsServiceConfiguration", "OnEventMessageProcess");

                if (bindingContext is PushNotificationPopupViewModel<EventPushNotificationMessage> vm)
                {
                    // IsWorking guards against repeated taps: once it is set, later calls on the
                    // same view model skip the navigation.
                    if (!vm.IsWorking)
                    {
                        vm.IsWorking = true;
                        // If the main page is not the app's MainPage, nothing is opened.
                        await ((Application.Current.MainPage as LoyaltyApp.Content.Main.MainPage)?.GoToEventOrNews(viewModel.CommandParameter.EventGuid) ?? Task.CompletedTask);

                        // Any popups left on the stack are closed once the navigation has
                        // finished.
                        if (PopupNavigation.Instance.PopupStack.Count > 0)
                        {
                            await Application.Current.MainPage.Navigation.PopAllPopupAsync(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches on the action: Received shows a popup and Opened navigates, while any other
        /// action value does nothing.
        /// </summary>
        private static async Task OnEventMessageProcess(EventPushNotificationMessage message, PushNotificationAction action)
        {
            switch (action)
            {
                case PushNotificationAction.Received:

                    {
                        CustomDebug.WriteLine("Received", "PushNotificationsServiceConfiguration", "OnEventMessageProcess");

                        var popup = new PushNotificationPopupPage();

                        // The message itself becomes the command parameter, so OpenCommand can
                        // read its EventGuid later.
                        var viewModel = new PushNotificationPopupViewModel<EventPushNotificationMessage>
                        {
                            Title = message.Title,
                            Body = message.Body,
                            Icon = "Icon",
                            CommandParameter = message,
                            ActionButtons = new List<UICommand>()
                            {
                                new UICommand("Open", OpenCommand)
                            }
                        };

                        popup.BindingContext = viewModel;


                        // Existing popups are popped before the new one is pushed, so only the
                        // latest notification popup is shown; the push itself is not animated.
                        await InvokeUISafe(async () =>
                        {
                            if (PopupNavigation.Instance.PopupStack.Count > 0)
                            {
                                await Application.Current.MainPage.Navigation.PopAllPopupAsync(true);
                            }

                            await Application.Current.MainPage.Navigation.PushPopupAsync(popup, false);
                        });
                    }
                    break;
                case PushNotificationAction.Opened:

                    CustomDebug.WriteLine("Opened", "PushNotificationsServiceConfiguration", "OnEventMessageProcess");

                    // If the app is already showing its MainPage, navigation happens at once.
                    if (Application.Current.MainPage is LoyaltyApp.Content.Main.MainPage mainPage)
                    {
                        await mainPage.GoToEventOrNews(message.EventGuid);
                    }
                    else
                    {
                        //If the user launch app via push notifications, main page - will be not initialized at this point.
                        //Because of this, we will use stage initialization action to handle this process.
                        App.AfterInitializationAction = async () =>
                        {
                            // The lambda captures message, so its EventGuid is still available
                            // when the action runs after initialization.
                            await((Application.Current.MainPage as LoyaltyApp.Content.Main.MainPage)).GoToEventOrNews(message.EventGuid);
                        };
                    }

                    break;
            }
        }

        /// <summary>
        /// Pairs this configuration's Type with OnEventMessageProcess, so event-type messages are
        /// handled by that method.
        /// </summary>
        public override DelegatePushNotificationHandler<EventPushNotificationMessage> Handler()
        {
            return new DelegatePushNotificationHandler<EventPushNotificationMessage>(this.Type, OnEventMessageProcess);
        }

        /// <summary>
        /// Wraps each raw notification in a new EventPushNotificationMessage.
        /// </summary>
        public override EventPushNotificationMessage Map(OSNotification rawNotification)
        {
            return new EventPushNotificationMessage(rawNotification);
        }
    }
}

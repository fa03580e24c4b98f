/*
 * Handles push notifications of the news type, which map to NewsPushNotificationMessage objects
 * carrying a NewsGuid. A received notification replaces any open popups with one offering an Open
 * button. An opened notification navigates straight to the news item, or queues that navigation
 * while the loading page is still shown. Map creates the message, and Handler pairs
 * OnNewsMessageProcess with the News type.
 */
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
    public class NewsPushNotificationConfiguration : BasePushNotificationConfiguration<NewsPushNotificationMessage>
    {
        public NewsPushNotificationConfiguration() : base(PushNotificationMessageType.News)
        {
        }

        /// <summary>
        /// Does nothing unless the binding context is this popup view model type; as async void,
        /// its failures are not reported back to the caller.
        /// </summary>
        private static async void OpenCommand(object bindingContext)
        {
            if (bindingContext is PushNotificationPopupViewModel<NewsPushNotificationMessage> args)
            {
                CustomDebug.WriteLine("Opened In-App", "PushNotificationsServiceConfiguration", "OnNewsMessageProcess");

                if (bindingContext is PushNotificationPopupViewModel<NewsPushNotificationMessage> vm && !vm.IsWorking)
                {
                    // IsWorking is set once and never cleared, so popups are closed and the news
                    // opened at most once per popup.
                    vm.IsWorking = true;

                    // Popups are closed before navigating here, the reverse of the order in the
                    // offer and punch card handlers.
                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                    {
                        await Application.Current.MainPage.Navigation.PopAllPopupAsync();
                    }

                    // If MainPage is not a Content.Main.MainPage, the fallback completed task
                    // keeps the await from throwing on null.
                    await ((Application.Current.MainPage as Content.Main.MainPage)?.GoToEventOrNews(args.CommandParameter.NewsGuid) ?? Task.CompletedTask);
                }
            }
        }

        private static async Task OnNewsMessageProcess(NewsPushNotificationMessage message, PushNotificationAction action)
        {
            switch (action)
            {
                case PushNotificationAction.Received:
                    CustomDebug.WriteLine("Received", "PushNotificationsServiceConfiguration", "OnNewsMessageProcess");

                    var popup = new PushNotificationPopupPage();

                    // CommandParameter holds the whole message, so OpenCommand can read NewsGuid
                    // back from the view model.
                    var vm = new PushNotificationPopupViewModel<NewsPushNotificationMessage>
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
                        // Any popup already on screen is closed, so only the newest notification's
                        // popup is shown.
                        if (PopupNavigation.Instance.PopupStack.Count > 0)
                        {
                            await Application.Current.MainPage.Navigation.PopAllPopupAsync();
                        }

                        await Application.Current.MainPage.Navigation.PushPopupAsync(popup, animate: false);
                    });

                    break;

                case PushNotificationAction.Opened:
                    CustomDebug.WriteLine("Opened", "PushNotificationsServiceConfiguration", "OnNewsMessageProcess");

                    // Navigation is queued only while the loading page is shown; on any other page
                    // that is not the main page, the tap is ignored.
                    if (Application.Current.MainPage is Content.Main.MainPage mainPage)
                    {
                        await mainPage.GoToEventOrNews(message.NewsGuid);
                    }
                    else if (Application.Current.MainPage is Content.LoadingPage)
                    {
                        // Only one queued action is kept, so a later tap replaces an earlier one.
                        App.AfterInitializationAction =
                            async () => await (Application.Current.MainPage as Content.Main.MainPage).GoToEventOrNews(message.NewsGuid);
                    }

                    break;
            }
        }

        public override DelegatePushNotificationHandler<NewsPushNotificationMessage> Handler()
        {
            // Pairs the News message type set in the constructor with the processing method.
            return new DelegatePushNotificationHandler<NewsPushNotificationMessage>(Type, OnNewsMessageProcess);
        }

        public override NewsPushNotificationMessage Map(OSNotification rawNotification)
        {
            return new NewsPushNotificationMessage(rawNotification);
        }
    }
}

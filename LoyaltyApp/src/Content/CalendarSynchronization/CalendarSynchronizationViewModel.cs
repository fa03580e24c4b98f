/*
 * Builds the model for the calendar-subscription screen. The constructor composes an .ics feed
 * address from the session's selected department and current user. It then fills a list of
 * subscription options: a Gmail or Apple entry depending on platform, plus a generic entry added
 * last. The bound commands either push a detail page for the chosen option onto the main page's
 * navigation stack, or open a link externally and report any failure to App Center instead of
 * throwing.
 */
using MelreVio.App.Content.ViewModels;
using LoyaltyApp.Content.Main;
using LoyaltyApp.Infrastructure.Session;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace LoyaltyApp.Content.CalendarSynchronization
{
    public class CalendarSynchronizationViewModel : ContentPageViewModelBase
    {
        private ISessionData _SessionData;
        private string _SyncUrl;
        private List<CalendarSynchronizationOptionViewModel> _Options;

        public ICommand OpenCalendarOptionCommand => new Command<CalendarSynchronizationOptionViewModel>(OnOpenCalendarOption);
        public ICommand GoToLinkCommand => new Command<string>(OnGoToLink);

        public CalendarSynchronizationViewModel(ISessionData sessionData)
        {
            _SessionData = sessionData;


            // The address is kept without a scheme so each variant can add its own: https for the
            // plain download, webcal for Apple, and Google's render URL with a webcal cid. A null
            // department, selected department, account or current user makes this line throw.
            var calUrl = $"fitness.bookingcenter.example/{_SessionData.Department.SelectedDepartment.CenterUrl}/api/CustomerICal/{_SessionData.Account.CurrentUser.Guid}.ics";

            SyncUrl = "https://" + calUrl;
            var gmailAdditionalUrl = "https://www.google.com/calendar/render?cid=webcal://" + calUrl;
            var appleAdditionalUrl = "webcal://" + calUrl;

            Options = new List<CalendarSynchronizationOptionViewModel>();
            // Resulting lists: Android gets Gmail then Calendar; iOS gets Apple then Calendar; any
            // other platform gets only Calendar.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    Options.Add(new CalendarSynchronizationOptionViewModel()
                    {
                        Option = CalendarSynchronizationOption.Gmail,
                        Source = "Calendar_Gmail",
                        Caption = Localization.ResourceStrings.Calendar_IfYouHaveGmail,
                        SyncUrl = SyncUrl,
                        AdditionalUrl = gmailAdditionalUrl
                    });
                    break;
                case Device.iOS:
                    Options.Add(new CalendarSynchronizationOptionViewModel()
                    {
                        Option = CalendarSynchronizationOption.Apple,
                        Source = "Calendar_Apple",
                        Caption = Localization.ResourceStrings.Calendar_IfYouHaveAMacIPhoneIPod,
                        SyncUrl = SyncUrl,
                        AdditionalUrl = appleAdditionalUrl
                    });
                    break;
            }

            // This entry sets no AdditionalUrl, so it keeps the property's default.
            Options.Add(new CalendarSynchronizationOptionViewModel()
            {
                Option = CalendarSynchronizationOption.Calendar,
                Source = "Calendar_Calendar",
                Caption = Localization.ResourceStrings.Calendar_IfYouUseAnotherTypeOfCalendar,
                SyncUrl = SyncUrl
            });
        }

        public string SyncUrl
        {
            get { return _SyncUrl; }
            set { SetField(ref _SyncUrl, value); }
        }

        public List<CalendarSynchronizationOptionViewModel> Options
        {
            get { return _Options; }
            set { SetField(ref _Options, value); }
        }

        /// <summary>
        /// Nothing happens unless the main page is a MainPage. The explicit cast throws if its
        /// Detail is not a NavigationPage.
        /// </summary>
        public async void OnOpenCalendarOption(CalendarSynchronizationOptionViewModel option)
        {
            var main = Xamarin.Forms.Application.Current.MainPage as MainPage;
            if (main != null)
            {
                await ((NavigationPage)main.Detail).PushAsync(new CalendarSynchronizationOptionPage(option));
            }
        }

        public void OnGoToLink(string url)
        {
            try
            {
                // The Uri constructor throws on a null, relative or malformed string; the catch
                // records the error with the offending URL instead of crashing.
                Device.OpenUri(new Uri(url));
            }
            catch(Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    {"URL", url }
                });
            }
        }
    }
}

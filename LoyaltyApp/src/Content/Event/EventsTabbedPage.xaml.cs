/*
 * Loads events and news for the current solution and selected department and shows them in tabs,
 * with an events tab that exists only while there are events. The page builds its view model from
 * session data resolved from the IoC container. The view model's Initialize asks the event service
 * for data, wraps each item in an item view model, sets the empty-list warning flags and then
 * calls back into the page through OnDataRefreshed so it can add or remove the events tab. The
 * item view models build image sources and push detail pages onto the main page's navigation
 * stack. GoToItem reloads with fresh data and then opens the event or news item whose Guid
 * matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LoyaltyApp.Content.Event;
using LoyaltyApp.Infrastructure.PushNotifications;
using LoyaltyApp.Infrastructure.Session;
using TinyIoC;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LoyaltyApp.Localization;
using MelreVio.App.Content.ViewModels;
using LoyaltyApp.Content.Main;
using LoyaltyApp.Infrastructure.Services.DependencyService.OpenUrl;
using LoyaltyApp.Infrastructure.Helpers;
using LoyaltyApp.Infrastructure.Services.Event;

namespace LoyaltyApp.Content.Event
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventsTabbedPage : TabbedPage, IPageNotification
    {
        /// <summary>
        /// Set after the first load so that later appearances of the page reuse the loaded data
        /// instead of fetching again.
        /// </summary>
        private bool _IsInitialized;
        private EventsTabbedViewModel _ViewModel;
        /// <summary>
        /// The setter assigns the field and BindingContext together, so replacing the view model
        /// also rebinds the page.
        /// </summary>
        public EventsTabbedViewModel ViewModel { get { return _ViewModel; } set { BindingContext = _ViewModel = value; } }
        public EventsTabbedPage()
        {
            InitializeComponent();
            var sessionData = TinyIoCContainer.Current.Resolve<ISessionData>();
            ViewModel = new EventsTabbedViewModel(sessionData);
            // Wired before any Initialize call so the first data load can already add or remove
            // the events tab.
            ViewModel.OnDataRefreshed = OnDataRefreshed;
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (!_IsInitialized)
            {
                await ViewModel.Initialize(false);
                // Bound only after the first load, so the news tab binds to lists that are already
                // filled.
                NewsPage.BindingContext = ViewModel;
                _IsInitialized = true;
            }
        }
        public async Task GoToItem(Guid guid)
        {
            // Reloads with fetchNew set to true before searching, so the lists hold current items
            // when the Guid is looked up.
            await ViewModel?.Initialize(true);
            await ViewModel?.GoToEventOrNews(guid);
        }
        private void OnDataRefreshed()
        {
            // A null or empty event list removes the tab, and one or more events add it.
            if (ViewModel.EventList?.Any() == true)
            {
                ShowEventsPage();
            }
            else
            {
                HideEventsPage();
            }
        }
        private void HideEventsPage()
        {
            // Cast requires every tab to be a NavigationPage and throws InvalidCastException
            // otherwise; the events tab is found by the type of its current page.
            var eventPage = Children.Cast<NavigationPage>().FirstOrDefault(x => x.CurrentPage.GetType() == typeof(EventsContainerPage));
            if (eventPage != null)
            {
                Children.Remove(eventPage);
            }
        }
        private void ShowEventsPage()
        {
            // This guard stops repeated refreshes from adding a second events tab.
            if (!Children.Cast<NavigationPage>().Any(x => x.CurrentPage.GetType() == typeof(EventsContainerPage)))
            {
                var eventsPage = new EventsContainerPage();
                var navigationPage = new NavigationPage(eventsPage) { Title = ResourceStrings.Events, AutomationId = "EventsTab" };
                if (Device.RuntimePlatform == Device.iOS) { navigationPage.Icon = "Events.png"; }
                Children.Add(navigationPage);
                // The events tab shares the tabbed page's view model, so both read the same lists
                // and selection.
                eventsPage.BindingContext = ViewModel;
            }
        }
    }

    public class EventsTabbedViewModel : ContentPageViewModelBase
    {
        private ISessionData _SessionData;
        /// <summary>
        /// Set by the page and invoked after each data load to add or remove the events tab.
        /// </summary>
        public System.Action OnDataRefreshed;
        public EventsTabbedViewModel(ISessionData sessionData)
        {
            _SessionData = sessionData;
        }
        public async Task Initialize(bool fetchNew)
        {
            WorkStart(ResourceStrings.EventsTabbedPage_LoadingNewsAndEvents);
            // The callback gets the service result, which may be null; WorkEnded runs only after
            // the awaited call returns.
            await TinyIoCContainer.Current.Resolve<IEventService>().GetEvents(fetchNew, _SessionData.AppData.SolutionId, _SessionData.Department.SelectedDepartment.Id, (events) =>
            {
                if (events != null)
                {
                    // When the result is null, EventList, NewsList and HasEvents keep their
                    // earlier values.
                    EventList = events.EventList.Select(x => new EventItemViewModel { Event = x }).ToList();
                    NewsList = events.NewsList.Select(x => new NewsItemViewModel { News = x }).ToList();
                    HasEvents = EventList.Any();
                }
                // A null or empty list shows its warning; for example, no loaded events make the
                // flag true.
                IsEventWarningMessageVisible = !(EventList?.Any() == true);
                IsNewsWarningMessageVisible = !(NewsList?.Any() == true);
                OnDataRefreshed?.Invoke();
            });
            WorkEnded();
        }
        private List<EventItemViewModel> _EventList;
        public List<EventItemViewModel> EventList { get { return _EventList; } set { SetField(ref _EventList, value); } }
        private List<NewsItemViewModel> _NewsList;
        public List<NewsItemViewModel> NewsList { get { return _NewsList; } set { SetField(ref _NewsList, value); } }
        // -1 until the carousel reports its index, so its first report (0) selects the first event.
        private int _SelectedEventIndex = -1;
        public int SelectedEventIndex
        {
            get { return _SelectedEventIndex; }
            set
            {
                // The OnChange block updates the selected event and the arrow flags; for example,
                // with 3 events, index 0 hides Previous and index 2 hides Next.
                SetField(ref _SelectedEventIndex, value).OnChange(() =>
                {
                    SelectedEvent = EventList?[SelectedEventIndex];
                    IsPreviousEventVisible = SelectedEventIndex > 0;
                    IsNextEventVisible = SelectedEventIndex < EventList.Count - 1;
                });
            }
        }
        private EventItemViewModel _SelectedEvent;
        public EventItemViewModel SelectedEvent { get { return _SelectedEvent; } set { SetField(ref _SelectedEvent, value); } }
        private bool _HasEvents;
        public bool HasEvents { get { return _HasEvents; } set { SetField(ref _HasEvents, value); } }
        private bool _IsPreviousEventVisible;
        public bool IsPreviousEventVisible { get { return _IsPreviousEventVisible; } set { SetField(ref _IsPreviousEventVisible, value); } }
        private bool _IsNextEventVisible;
        public bool IsNextEventVisible { get { return _IsNextEventVisible; } set { SetField(ref _IsNextEventVisible, value); } }

        /// <summary>
        /// Each read returns a new Command that opens SelectedEvent.
        /// </summary>
        public System.Windows.Input.ICommand EventSelectedCommand { get { return new Command(OnEventSelected); } }
        private async void OnEventSelected()
        {
            if (Application.Current.MainPage is MainPage mainPage)
            {
                // Runs only when the main page is a MainPage, and its Detail must be a
                // NavigationPage or the cast throws.
                await ((NavigationPage)mainPage.Detail).PushAsync(new EventPage(SelectedEvent));
            }
        }

        private bool _IsEventWarningMessageVisible;
        public bool IsEventWarningMessageVisible { get { return _IsEventWarningMessageVisible; } set { SetField(ref _IsEventWarningMessageVisible, value); } }
        /// <summary>
        /// The general message is filled with the lowercase events title.
        /// </summary>
        public string WarningEventMessage { get { return string.Format(ResourceStrings.General_NoItems_AtTheMoment, ResourceStrings.Events.ToLower()); } }


        private bool _IsNewsWarningMessageVisible;
        public bool IsNewsWarningMessageVisible { get { return _IsNewsWarningMessageVisible; } set { SetField(ref _IsNewsWarningMessageVisible, value); } }
        public string WarningNewsMessage { get { return string.Format(ResourceStrings.General_NoItems_AtTheMoment, ResourceStrings.News.ToLower()); } }

        public async Task GoToEventOrNews(Guid guid)
        {
            // Events are searched first, then news; a Guid that matches neither list does nothing.
            if (EventList?.Any(x => x.Event.Guid == guid) == true)
            {
                SelectedEvent = EventList?.FirstOrDefault(x => x.Event.Guid == guid);
                if (SelectedEvent != null)
                {
                    // Uses the SelectedEvent just set; the call returns without waiting for the
                    // page push.
                    OnEventSelected();
                }
            }
            else
            {
                var news = NewsList?.FirstOrDefault(x => x.News.Guid == guid);
                if (news != null)
                {
                    news.OnOpen();
                }
            }
        }
    }
    public class NewsItemViewModel : ContentPageViewModelBase
    {
        public LoyaltyAppNewsModel News { get; set; }
        /// <summary>
        /// Images always holds at least one entry, so index 0 exists.
        /// </summary>
        public ImageSource MainImage { get { return Images[0]; } }
        public List<ImageSource> Images
        {
            get
            {
                if (News?.ImageUrls?.Any() == true)
                {
                    // Each URL must be absolute, or the Uri constructor throws UriFormatException.
                    return News.ImageUrls.Select(x => ImageSource.FromUri(new Uri(x))).ToList();
                }
                else
                {
                    // The string converts to a file image source, the bundled default for news
                    // without images.
                    return new List<ImageSource> { "DefaultNews.jpeg" };
                }
            }
        }
        public string CreatedDateText
        {
            get
            {
                // Hours are truncated: 23.9 hours gives "23", and 30 hours falls through and gives
                // 1 day. The age is measured against local time.
                var hours = (int)(DateTime.Now - News.CreatedDate).TotalHours;
                if (hours < 24)
                {
                    return hours.ToString() + " " + ResourceStrings.EventsTabbedPage_HoursAgo;
                }
                var days = (int)(DateTime.Now - News.CreatedDate).TotalDays;
                return days.ToString() + " " + ResourceStrings.EventsTabbedPage_DaysAgo;
            }
        }
        /// <summary>
        /// Half of the screen height stored on App.
        /// </summary>
        public double NewsGridHeight { get { return App.ScreenHeight / 2; } }

        public System.Windows.Input.ICommand OpenCommand { get { return new Command(OnOpen); } }

        /// <summary>
        /// Public so that GoToEventOrNews can open a news item directly as well as through
        /// OpenCommand.
        /// </summary>
        public async void OnOpen()
        {
            if (Application.Current.MainPage is MainPage mainPage)
            {
                await ((NavigationPage)mainPage.Detail).PushAsync(new NewsPage(this));
            }
        }
    }
    public class EventItemViewModel : ContentPageViewModelBase
    {
        public LoyaltyAppEventModel Event { get; set; }
        /// <summary>
        /// The default-image fallback in Images makes index 0 always valid.
        /// </summary>
        public ImageSource MainImage { get { return Images[0]; } }
        public List<ImageSource> Images
        {
            get
            {
                if (Event?.ImageUrls?.Any() == true)
                {
                    return Event.ImageUrls.Select(x => ImageSource.FromUri(new Uri(x))).ToList();
                }
                else
                {
                    return new List<ImageSource> { "DefaultEvent.jpeg" };
                }
            }
        }
        public System.Windows.Input.ICommand JoinCommand { get { return new Command(OnJoin); } }
        private void OnJoin()
        {
            var url = Event.FacebookLink;
            // Opens the link only when it is non-empty and passes the IsWebUrl check.
            if (!string.IsNullOrEmpty(url) && url.IsWebUrl())
            {
                TinyIoCContainer.Current.Resolve<IOpenUrlService>().Open(url);
            }
        }
    }
}

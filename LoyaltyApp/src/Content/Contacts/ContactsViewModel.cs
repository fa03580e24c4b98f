/*
 * Drives the contacts screen for the department currently selected in the session. The page builds
 * a template that shows each useful link as a tappable link and sends the link's Url to the view
 * model's UsefulLinkCommand. ContactsViewModel reads names, contact data and images from the
 * injected session data on every get. Initialize copies the department's link and opening hours
 * into bindable lists and decides whether opening hours are hidden. The phone, email and link
 * commands turn strings into URIs and hand them to Device.OpenUri.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MelreVio.App.Content;
using MelreVio.App.Content.ContentPages;
using MelreVio.App.Content.ViewModels;
using LoyaltyApp.Infrastructure.Helpers;
using LoyaltyApp.Infrastructure.Services.LoyaltyAppSetup;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.Contacts
{
    public partial class ContactsPage : BaseContentPage
    {
        private DataTemplate CreateUsefulLinkItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var link = new TextLink();
                link.SetBinding(Label.TextProperty, "Title");
                link.FontSize = Device.GetNamedSize(NamedSize.Medium, link);
                link.TextColor = Color.FromRgb(75, 137, 252);
                // Inside the template the BindingContext is a UsefulLink, which has no command, so
                // the binding source is the page itself and the path goes through the page's
                // BindingContext to reach the view model's UsefulLinkCommand.
                link.SetBinding(TextLink.CommandProperty, new Binding("BindingContext.UsefulLinkCommand", source: this));
                // The link's Url becomes the command parameter, which is the string OnUsefulLink
                // receives.
                link.SetBinding(TextLink.CommandParameterProperty, "Url");
                return link;
            });
        }
    }

    public class ContactsViewModel : ContentPageViewModelBase
    {
        private const string URI_PREFIX_EMAIL = "mailto:";
        private const string URI_SUBJECT = "?subject=";
        private const string URI_PREFIX_PHONE = "tel:";

        /// <summary>
        /// Guards Initialize against a second call while the first is still running; the flag is
        /// reset only at the end of a completed run.
        /// </summary>
        private bool isInitializing = false;

        private ISessionData _SessionData;

        private bool _IsShortText;
        private bool _IsLongText;
        private bool _HideOpeningHours;

        /// <summary>
        /// The sub-module with this Guid only has to be present in any module configuration for
        /// opening hours to be hidden.
        /// </summary>
        private Guid HideOpeningHoursGuid = new Guid("8B0EB8AC-BCBC-4E5C-8526-0E073B71D7ED");

        private List<OpeningHour> _OpeningHours;
        private List<UsefulLink> _UsefulLinks;
       
        public void Initialize()
        {
            if (isInitializing == false)
            {
                isInitializing = true;

                // WorkStart and WorkEnded bracket the loading work and must stay paired.
                this.WorkStart(LoyaltyApp.Localization.ResourceStrings.WorkStart_LoadingInformation);

                // A single link, titled with the department name, is added only when CenterUrl
                // passes IsWebUrl. Otherwise the list is empty but not null, so the bound list
                // shows no items.
                if (_SessionData.Department.SelectedDepartment.CenterUrl.IsWebUrl())
                {
                    UsefulLinks = new List<UsefulLink>()
                    { new UsefulLink()
                        {
                            Url = _SessionData.Department.SelectedDepartment.CenterUrl, 
                            Title = _SessionData.Department.SelectedDepartment.Name
                        }
                    };
                }
                else
                {
                    UsefulLinks = new List<UsefulLink>()
                    { };
                }

                // With no entries for the department, OpeningHours is null, as on first load.
                if (_SessionData.Department.SelectedDepartment.OpeningHours != null && _SessionData.Department.SelectedDepartment.OpeningHours.Any())
                    OpeningHours = _SessionData.Department.SelectedDepartment.OpeningHours.Select(d =>
                   {
                       // Each opening-hours entry becomes display strings. The weekday name comes
                       // from "dddd" and the date from the short date pattern of the current
                       // culture. Each time range becomes "From - To" with two-digit hours and
                       // minutes, for example "08:00 - 11:30".
                       return new OpeningHour()
                       {
                           DayName = d.Date.ToString("dddd"),
                           Date = d.Date.ToShortDateString(),
                           Hours = d.Hours.Select(h => h.From.ToString(@"hh\:mm") + " - " + h.To.ToString(@"hh\:mm")).ToList()
                       };
                   }).ToList();
                else
                    OpeningHours = null;

                // Matching sub-modules from all modules are gathered into one list. A null list of
                // sub-modules counts as empty, and a null module list leaves the result null, so
                // HideOpeningHours becomes false. SingleOrDefault throws if the Guid matches more
                // than one entry.
                var subModuleConfig = _SessionData.AppData.LoyaltyAppModuleConfigurations?.SelectMany(x => x.LoyaltyAppSubModuleConfigurations?.Where(y => y.SubModuleGuid == HideOpeningHoursGuid) ?? Enumerable.Empty<LoyaltyAppSubModuleConfigurationModel>()).ToList()?.SingleOrDefault();

                HideOpeningHours = subModuleConfig != null;
                
                this.WorkEnded();

                isInitializing = false;
            }
        }

        /// <summary>
        /// The description starts in its short form. IsShortText and IsLongText are kept opposite
        /// from here on.
        /// </summary>
        public ContactsViewModel(ISessionData sessionData)
        {
            _SessionData = sessionData;
            this.IsShortText = true;
            this.IsLongText = false;
        }

        public ICommand ExpandTextCommand
        {
            // A new Command is created on every read of the property.
            get { return new Command(OnExpandText); }
        }

        public ICommand UsefulLinkCommand
        {
            get { return new Command<string>(OnUsefulLink); }
        }

        public ICommand GoToPhoneCommand
        {
            get { return new Command(OnGoToPhone); }
        }

        public ICommand GoToEmailCommand
        {
            get { return new Command(OnGoToEmail); }
        }

        public bool IsShortText
        {
            get { return _IsShortText; }
            set
            {
                this.SetField(ref _IsShortText, value, nameof(IsShortText));
            }
        }

        public bool IsLongText
        {
            get { return _IsLongText; }
            set
            {

                this.SetField(ref _IsLongText, value, nameof(IsLongText));
            }
        }

        public bool HideOpeningHours
        {
            get { return _HideOpeningHours; }
            set
            {

                this.SetField(ref _HideOpeningHours, value, nameof(HideOpeningHours));
            }
        }

        public List<OpeningHour> OpeningHours
        {
            get { return _OpeningHours; }
            set
            {
                this.SetField(ref _OpeningHours, value, nameof(OpeningHours));
            }
        }

        public List<UsefulLink> UsefulLinks
        {
            get { return _UsefulLinks; }
            set
            {
                this.SetField(ref _UsefulLinks, value, nameof(UsefulLinks));
            }
        }

        public string DepartmentName
        {
            get
            {
                return _SessionData.Department.SelectedDepartment.Name;
            }
        }

        public string DepartmentAddress
        {
            get
            {
                return _SessionData.Department.SelectedDepartment.Address;
            }
        }

        public string DepartmentDescription
        {
            get
            {
                return _SessionData.Department.SelectedDepartment.Description;
            }
        }

        public string DepartmentPhone
        {
            get
            {
                return _SessionData.Department.SelectedDepartment.PhoneNumber;
            }
        }

        public string DepartmentEmail
        {
            get
            {
                return _SessionData.Department.SelectedDepartment.Email;
            }
        }

        public bool DepartmentDescriptionIsNotNullOrEmpty
        {
            get
            {
                return !string.IsNullOrEmpty(_SessionData.Department.SelectedDepartment.Description);
            }
        }

        /// <summary>
        /// UseDepartmentImageAsMenuImage picks the department's own image; otherwise the app-wide
        /// menu image from the setup is used.
        /// </summary>
        public string DepartmentImage
        {
            get
            {
                return _SessionData.AppData.UseDepartmentImageAsMenuImage
                    ? _SessionData.Department.SelectedDepartment.ImageUrl
                    : _SessionData.AppData.LoyaltyAppSetup.MenuImageUrl;
            }
        }

        public string AboutDepartmentTitle
        {
            get
            {
                // The localized pattern receives the department name as its only argument.
                return string.Format(LoyaltyApp.Localization.ResourceStrings.ContactsPage_About_CompanyPattern, DepartmentName);
            }
        }

        private void OnExpandText()
        {
            // Both flags are flipped together. Because the constructor sets them to opposite
            // values, one of them is always true.
            this.IsShortText = !this.IsShortText;
            this.IsLongText = !this.IsLongText;
        }

        private void OnUsefulLink(string url)
        {
            // The Uri constructor throws UriFormatException if the bound Url is not a valid
            // absolute URI.
            Device.OpenUri(new Uri(url));
        }

        private void OnGoToPhone()
        {
            // The URI is "tel:" followed by the phone number exactly as stored, with no
            // reformatting.
            Device.OpenUri(new Uri(URI_PREFIX_PHONE + this.DepartmentPhone));
        }

        private void OnGoToEmail()
        {
            // The URI takes the form mailto:<email>?subject=<Feedback text><department name>. The
            // resource text and the name are joined directly, with no separator or escaping.
            Device.OpenUri(new Uri(URI_PREFIX_EMAIL + this.DepartmentEmail + URI_SUBJECT + LoyaltyApp.Localization.ResourceStrings.Feedback + this.DepartmentName));
        }
    }

    /// <summary>
    /// One entry of the UsefulLinks list. Title is the shown text and Url is the command parameter.
    /// </summary>
    public class UsefulLink
    {
        public string Title { get; set; }
        public string Url { get; set; }

    }

    /// <summary>
    /// One opening-hours entry, already formatted for display. Hours holds one "From - To" string
    /// per time range of that date.
    /// </summary>
    public class OpeningHour
    {
        public string DayName { get; set; }
        public string Date { get; set; }
        public List<string> Hours { get; set; }
    }
}

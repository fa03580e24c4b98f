/*
 * Shows a popup page whose bindings read from a LicensePopupViewModel built from the session data
 * handed to the constructor; the view model is assigned after InitializeComponent has loaded the
 * XAML.
 */
using LoyaltyApp.Infrastructure.Session;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.License
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LicensePopupPage : PopupPage
    {
        private LicensePopupViewModel _ViewModel;
        public LicensePopupViewModel ViewModel
        {
            get { return _ViewModel; }
            // The backing field and BindingContext are set together, so the XAML bindings always
            // point at the instance this property returns.
            set { BindingContext = _ViewModel = value; }
        }

        public LicensePopupPage(ISessionData sessionData)
        {
            InitializeComponent();
            ViewModel = new LicensePopupViewModel(sessionData);
        }
    }
}

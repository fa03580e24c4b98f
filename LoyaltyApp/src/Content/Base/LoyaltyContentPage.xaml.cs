using LoyaltyApp.Infrastructure.Session;
using MelreVio.App.Content.ContentPages;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using LoyaltyApp.Infrastructure;
using LoyaltyApp.Content.License;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System.Diagnostics;

namespace LoyaltyApp.Content.Base
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [ContentProperty("LoyaltyInnerContent")]
	public partial class LoyaltyContentPage : BaseContentPage
	{
        #region Public properties

        /// <summary>
        /// Defaults to false, so the watermark stays hidden unless a page turns it on.
        /// </summary>
        public static readonly BindableProperty IsWatermarkVisibleProperty = BindableProperty.Create
            (
                nameof(IsWatermarkVisible),
                typeof(bool),
                typeof(LoyaltyContentPage),
                false,
                BindingMode.OneWay,
                null
            );

        public View LoyaltyInnerContent
        {
            get
            {
                return LoyaltyContentContainer.Content;
            }

            set
            {
                LoyaltyContentContainer.Content = value;
            }
        }

        /// <summary>
        /// Hides the base Content so page content set in XAML or code lands in the inner container
        /// beside the watermark, not over the whole layout.
        /// </summary>
        public new View Content
        {
            get
            {
                return LoyaltyInnerContent;
            }

            set
            {
                LoyaltyInnerContent = value;
            }
        }

        public bool IsWatermarkVisible
        {
            get
            {
                return (bool)GetValue(IsWatermarkVisibleProperty);
            }

            set
            {
                SetValue(IsWatermarkVisibleProperty, value);
            }
        }

        #endregion

        #region Contructors

        public LoyaltyContentPage()
        {
            InitializeComponent();

            // The image binds to this page's own property, independent of whatever BindingContext
            // the page is given.
            WatermarkImage.BindingContext = this;

            On<iOS>().SetUseSafeArea(true);

            WatermarkImage.WidthRequest = App.ScreenWidth / 2;
            // Height follows the image's aspect ratio; a screen 1080 wide gives 540 wide by about
            // 519 high.
            WatermarkImage.HeightRequest = (App.ScreenWidth / 2) * 0.9619047619047619 /* => WatermarkImage.Height / WatermarkImage.Width */;
        }

        #endregion

        #region Overrides

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            HideToastMessage();

            // With a debugger attached the licence check is skipped, so an expired licence does
            // not block debugging.
            if (!Debugger.IsAttached)
            {
                var session = TinyIoC.TinyIoCContainer.Current.Resolve<ISessionData>();

                if (session.AppData.LicenseType == Infrastructure.Services.LoyaltyAppSetup.LoyaltyLicenseType.None)
                {
                    // The popup is pushed on every appearance while the licence stays expired,
                    // including on return from another page.
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushPopupAsync(new LicensePopupPage(session));
                }
            }
        }

        #endregion

        #region Public methods

        public async Task HideLicensePopup()
        {
            // Pops only when some popup is open; with an empty stack nothing is called.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAllPopupAsync();
            }
        }

        #endregion

        #region Private metods

        private void HideToastMessage()
        {
        }

        #endregion
    }
}

/*
 * Builds the punch card screen. The constructor binds the view model and sizes the header, logo,
 * button and QR code from the screen dimensions. On appearing, a resolved grid generator builds
 * the stamp grid from the view model's card; the grid is placed in StampGrid, and the card height
 * on the view model is derived from its row count. When the bottom shadow image reports a real
 * height, the card height is recomputed using that height. That handler reads _FlippedGrid and
 * _GridRowConfig, so it relies on GeneratePunchCardView having run first.
 */
using LoyaltyApp.Content.PunchCard;
using LoyaltyApp.Content.PunchCard.CardGrid;
using LoyaltyApp.Infrastructure.Services.PunchCard;
using System;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.PunchCard
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PunchCardPage
	{
		PunchCardViewModel _ViewModel;
        Grid _FlippedGrid;
        CardGrid.GridRowConfig _GridRowConfig;


        public PunchCardViewModel ViewModel
        {
            get => _ViewModel;
            // Assigning the model also makes it the page's BindingContext, so both always refer to
            // the same instance.
            set => BindingContext = _ViewModel = value;
        }

		public PunchCardPage(LoyaltyAppPunchCardModel loyaltyAppPunchCard)
		{
            ViewModel = new PunchCardViewModel(loyaltyAppPunchCard);
            InitializeComponent();

            // Set Height Designs
            TopRectangleLayout.HeightRequest = App.ScreenHeight / 4;
            CardContainerGrid.Margin = new Thickness(0, App.ScreenHeight / 16, 0, 0);

            LogoImage.HeightRequest = App.ScreenHeight / 7;
            LogoImage.WidthRequest = App.ScreenHeight / 7;
            LogoImage.Margin = new Thickness(0, App.ScreenHeight / 60, 0, 0);

            ButtonStackLayout.Margin = new Thickness(0, 0, 0, App.ScreenHeight / 50);
            ActionButton.HeightRequest = App.ScreenHeight / 11;

            // Sizes are proportions of a 1080-wide design, in whole numbers, e.g. on a 540-wide
            // screen the QR code is 176 and its top margin 59.
            var qrMargin = App.ScreenWidth * 119 / 1080;
            var qrSize = App.ScreenWidth * 353 / 1080;

            QRCode.HeightRequest = qrSize;
            QRCode.WidthRequest = qrSize;
            QRCode.Margin = new Thickness(0, qrMargin, 0, 0);


        }

        protected override void OnAppearing()
        {
            GeneratePunchCardView();
            base.OnAppearing();

        }

        private void GeneratePunchCardView()
        {
            var viewModel = ViewModel;
            if (viewModel != null)
            {
                // Row heights are fixed except the first row, which scales with screen height; the
                // box margin is 24 of a 540-wide design, kept fractional, e.g. 48 on a 1080-wide
                // screen.
                _GridRowConfig = new GridRowConfig
                {
                    RowHeight = 54,
                    ZeroRowHeight = App.ScreenHeight / 50,
                    RowImageSource = "PunchCardRowShadow.png",
                    ZeroRowImageSource = "PunchCardZeroRowShadow.png",
                    BackgroundBoxMargin = App.ScreenWidth * 24d / 540d,
                };

                var cardGridGenerator = TinyIoC.TinyIoCContainer.Current.Resolve<ICardGridGenerator>();

                _FlippedGrid = cardGridGenerator.GenerateGrid(viewModel.LoyaltyAppPunchCard, _GridRowConfig, false);

                StampGrid.Children.Add(_FlippedGrid, 0, 0);
                viewModel.Height = GetPunchCardHeight(_FlippedGrid.RowDefinitions.Count, _GridRowConfig.ZeroRowHeight, _GridRowConfig.RowHeight);
            }
        }

        /// <summary>
        /// The first row uses zeroRowHeight and each later row uses rowHeight, plus the bottom
        /// image. With 4 rows, rowHeight 54, zeroRowHeight 20 and the default 160, the sum is 342;
        /// on a 540-wide screen the floor is 405, so 405 is returned.
        /// </summary>
        private double GetPunchCardHeight(int rowCount, double zeroRowHeight, double rowHeight, double bottomImageHeight = 160)
        {
            var calculatedHeight = ((rowCount - 1) * rowHeight) + zeroRowHeight + bottomImageHeight;
            // The floor is three quarters of the screen width, truncated to a whole number.
            var minHeight = (int)(App.ScreenWidth * 3 / 4);
            if (calculatedHeight < minHeight)
            {
                return minHeight;
            }
            return calculatedHeight;
        }

        private void BottomPunchCardShadowImage_SizeChanged(object sender, EventArgs e)
        {
            var viewModel = ViewModel;
            if (viewModel != null)
            {
                var actualImageHeight = (sender as Image).Height;
                // A height of zero or less comes before layout has measured the image, so the
                // previous card height is kept.
                if (actualImageHeight > 0)
                {
                    viewModel.Height = GetPunchCardHeight(_FlippedGrid.RowDefinitions.Count, _GridRowConfig.ZeroRowHeight, _GridRowConfig.RowHeight, actualImageHeight );
                }
            }
        }
    }
}

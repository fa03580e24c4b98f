/*
 * Exposes a punch card's counts, logo, barcode and flip state to the punch card page. The
 * constructor computes the counts once, from the card model it receives. The action command
 * toggles IsFlipped, and each change recomputes the button text in ActionName.
 */
using System.Windows.Input;
using LoyaltyApp.Infrastructure.Barcodes;
using LoyaltyApp.Infrastructure.Services.PunchCard;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.Localization;
using TinyIoC;
using Xamarin.Forms;

namespace LoyaltyApp.Content.PunchCard
{
    public class PunchCardViewModel : MelreVio.App.Content.ViewModels.ContentPageViewModelBase
    {
        private ISessionData _SessionData;
        private bool _IsFlipped;
        private string _ActionName;
        private double _Height;

        public PunchCardViewModel(LoyaltyAppPunchCardModel loyaltyAppPunchCard)
        {
            _SessionData = TinyIoCContainer.Current.Resolve<ISessionData>();

            LoyaltyAppPunchCard = loyaltyAppPunchCard;

            var numberOfStamps = LoyaltyAppPunchCard.NumberOfStamps;
            // Punch mode counts the extra gift slot, matching the cell count the grid generator
            // draws.
            Total = LoyaltyAppPunchCard.CardMode == CardMode.Punch ? numberOfStamps + 1 : numberOfStamps;
            Used = LoyaltyAppPunchCard.StampCurrentValue;
            // Integer division counts completed cards: 12 used of 10 gives 1. NumberOfStamps must
            // be nonzero, otherwise this throws.
            Free = (Used / numberOfStamps);
            Left = GetLeftValue(numberOfStamps, Used);

            GenerateActionName();
        }

        /// <summary>
        /// A new Command instance is created on every read of this property.
        /// </summary>
        public ICommand ActionCommand => new Command(OnAction);

        public ImageSource LogoImage => _SessionData.AppData.LoyaltyAppSetup.LogoImageSource;

        public LoyaltyAppPunchCardModel LoyaltyAppPunchCard { get; set; }

        /// <summary>
        /// True only for a Punch card with at least one full card collected; it switches the button
        /// text from Punch to Redeem.
        /// </summary>
        public bool IsFreePunchGift
            => LoyaltyAppPunchCard.CardMode == CardMode.Punch && Free > 0;

        public int Total { get; private set; }

        public int Used { get; private set; }

        public int Left { get; private set; }

        public int Free { get; private set; }

        public bool IsFlipped
        {
            get => _IsFlipped;
            set => SetField(ref _IsFlipped, value).OnChange(OnFlipChanged);
        }

        public string ActionName
        {
            get => _ActionName;
            set => SetField(ref _ActionName, value);
        }

        public double Height
        {
            get => _Height;
            set => SetField(ref _Height, value);
        }

        /// <summary>
        /// The barcode is generated from the coupon code only when the stream is requested, as a
        /// square half the screen width on each side.
        /// </summary>
        public ImageSource BarcodeImageSource
            => ImageSource.FromStream(() => {
                    int barcodeSize = App.ScreenWidth / 2;

                    return TinyIoCContainer.Current.Resolve<IBarcodeService>().
                        GenerateBarcode(LoyaltyAppPunchCard.CouponCode, barcodeSize, barcodeSize);
                });

        private void OnAction()
        {
            IsFlipped = !IsFlipped;
        }

        private void OnFlipChanged()
        {
            GenerateActionName();
        }

        private void GenerateActionName()
        {
            if(LoyaltyAppPunchCard.CardMode == CardMode.Punch && ! IsFreePunchGift)
            {
                ActionName = IsFlipped == false ? ResourceStrings.PunchCardPage_Punch :
                                                  ResourceStrings.PunchCardPage_BackToCard;
                return;
            }

            ActionName = IsFlipped == false     ? ResourceStrings.PunchCardPage_Redeem :
                                                  ResourceStrings.PunchCardPage_BackToCard;
        }

        /// <summary>
        /// Stamps still needed to complete the current card. With 10 stamps, 3 used leaves 7, 13
        /// used leaves 10 − 3 = 7, and 20 used leaves 0.
        /// </summary>
        private int GetLeftValue(int numberOfStamps, int used)
        {
            if (numberOfStamps == used)
            {
                return 0;
            }

            if (numberOfStamps > used)
            {
                return numberOfStamps - used;
            }

            var mod = used % numberOfStamps;
            if (mod != 0)
            {
                return numberOfStamps - mod;
            }

            return 0;
        }
    }
}

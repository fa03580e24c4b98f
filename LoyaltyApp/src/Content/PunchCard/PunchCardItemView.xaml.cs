/*
 * Shows a punch card in this view whenever the binding context changes. When the context is a
 * PunchCardItemViewModel, a grid built from its card by the resolved ICardGridGenerator goes into
 * the first cell of StampGrid. Tapping that grid runs the view model's OpenCommand.
 */
using LoyaltyApp.Content.PunchCard.CardGrid;
using TinyIoC;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.PunchCard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PunchCardItemView : ContentView
    {
        public PunchCardItemView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            GeneratePunchCardView();
        }

        private void GeneratePunchCardView()
        {
            // Any other context, including null, leaves the view unchanged.
            if (BindingContext is PunchCardItemViewModel punchCardItem)
            {
                // The zero row's height is one fiftieth of the screen height, while the other rows
                // stay at a fixed 54.
                var gridConfig = new GridRowConfig()
                {
                    RowHeight = 54,
                    ZeroRowHeight = App.ScreenHeight / 50,
                    RowImageSource = "PunchCardRow.png",
                    ZeroRowImageSource = "PunchCardZeroRow.png",
                    BackgroundBoxMargin = 0,
                };
                var punchCardGrid = TinyIoCContainer.Current.Resolve<ICardGridGenerator>().GenerateGrid(
                    punchCardItem.LoyaltyAppPunchCard,
                    gridConfig,
                    false);
                var gesture = new TapGestureRecognizer();
                gesture.Tapped += (s, e) => { punchCardItem.OpenCommand.Execute(null); };
                punchCardGrid.GestureRecognizers.Add(gesture);
                StampGrid.Children.Add(punchCardGrid, 0, 0);
            }
        }
    }
}

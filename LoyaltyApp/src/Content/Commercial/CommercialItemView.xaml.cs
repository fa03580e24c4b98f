/*
 * A Xamarin.Forms view whose whole layout comes from its compiled XAML.
 */
namespace LoyaltyApp.Content.Commercial
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommercialItemView : ContentView
    {
        public CommercialItemView()
        {
            // Builds the XAML-defined children; without this call the view stays empty.
            InitializeComponent();
        }
    }
}

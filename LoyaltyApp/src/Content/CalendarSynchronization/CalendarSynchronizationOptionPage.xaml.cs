/*
 * A Xamarin.Forms page that takes its view model through the constructor and makes it the data
 * source for the XAML bindings.
 */
using MelreVio.App.Content.ContentPages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.CalendarSynchronization
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarSynchronizationOptionPage : BaseContentPage
    {
        CalendarSynchronizationOptionViewModel _ViewModel;
        public CalendarSynchronizationOptionViewModel ViewModel
        {
            get
            {
                return _ViewModel;
            }
            set
            {
                // Assigns the backing field and BindingContext together, so the bindings always
                // read the same object that the getter returns.
                this.BindingContext = _ViewModel = value;
            }
        }
        public CalendarSynchronizationOptionPage(CalendarSynchronizationOptionViewModel viewModel)
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the elements created from XAML already exist when
            // the binding context is set.
            this.ViewModel = viewModel;
        }
    }
}

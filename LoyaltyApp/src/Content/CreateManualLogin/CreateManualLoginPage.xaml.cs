/*
 * Page code-behind that builds its view model from session data, makes it the binding context, and
 * pushes gender picker choices into it.
 */
namespace LoyaltyApp.Content.CreateManualLogin {
    public partial class CreateManualLoginPage : global::LoyaltyApp.Content.Base.LoyaltyContentPage {
        
        private CreateManualLoginViewModel _ViewModel;
        
        public CreateManualLoginViewModel ViewModel {
            get {
                return _ViewModel;
            }
            set {
                // Setting the field and BindingContext together keeps XAML bindings on the same
                // instance the code updates.
                base.BindingContext = _ViewModel = value;
            }
        }
        
        public CreateManualLoginPage(global::LoyaltyApp.Infrastructure.Session.ISessionData sessionData) {
            InitializeComponent();
            // Picker starts at Male and reports each change through the handler below.
            LoyaltyGenderPicker.Initialize(Infrastructure.Services.LoyaltyUserApp.GenderType.Male, ViewModel_GenderChanged);
            ViewModel = new CreateManualLoginViewModel(sessionData);
            
        }
        
        private void ViewModel_GenderChanged(Infrastructure.Services.LoyaltyUserApp.GenderType gender) {
            ViewModel.Gender = gender;
        }
    }
}

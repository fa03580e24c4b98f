#pragma warning disable
namespace LoyaltyApp.Content.Base.Controls {
    using Xamarin.Forms;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class LoyaltyLinkEntry : global::Xamarin.Forms.ContentView {
        
        public static readonly global::Xamarin.Forms.BindableProperty TextProperty = global::Xamarin.Forms.BindableProperty.Create("Text", typeof(string), typeof(LoyaltyLinkEntry), default(string), global::Xamarin.Forms.BindingMode.TwoWay);
        
        public LoyaltyLinkEntry() {
            this.InitializeComponent();
            EntryField.BindingContext = this;
        }
        
        public string Text {
            get {
                return ((string)(this.GetValue(TextProperty)));
            }
            set {
                this.SetValue(TextProperty, value);
            }
        }
    }
}

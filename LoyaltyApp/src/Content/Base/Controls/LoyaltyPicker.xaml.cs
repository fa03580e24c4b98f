using System.Collections;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.Base.Controls
{
    /// <summary>
    /// A caption (Text) over a picker of Items shown by their Name; Title heads the picker's
    /// dialog.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoyaltyPicker : ContentView
    {
        /// <summary>
        /// Defaults to two-way so a picked item reaches the screen's data.
        /// </summary>
        public static BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(LoyaltyPicker), defaultValue: null, BindingMode.TwoWay);
        public static BindableProperty ItemsProperty = BindableProperty.Create("Items", typeof(IList), typeof(LoyaltyPicker));
        public static BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(LoyaltyPicker));
        public static BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(LoyaltyPicker));

        public LoyaltyPicker()
        {
            InitializeComponent();

            // The inner views bind to this control, while the control itself keeps the page's
            // context for its own bindings.
            Content.BindingContext = this;
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public IList Items
        {
            get { return (IList)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}

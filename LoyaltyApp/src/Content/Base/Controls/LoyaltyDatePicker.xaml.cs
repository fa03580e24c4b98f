/*
 * Wraps a caption label and a date picker in one reusable view, exposing a nullable SelectedDate
 * (two-way by default) and a one-way caption Text as bindable properties; the SelectedDate setter
 * also copies each assigned value into the picker.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.Base.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoyaltyDatePicker : ContentView
    {
        public static BindableProperty SelectedDateProperty = BindableProperty.Create("SelectedDate", typeof(DateTime?), typeof(LoyaltyDatePicker), defaultValue: null, BindingMode.TwoWay);
        public static BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(LoyaltyDatePicker), defaultValue: null, BindingMode.OneWay);

        public LoyaltyDatePicker()
        {
            InitializeComponent();

            // Making the view the binding context of both children lets their bindings resolve
            // against this control's own properties.
            CaptionLabel.BindingContext = this;
            CustomDatePicker.BindingContext = this;
        }

        public DateTime? SelectedDate
        {
            get { return (DateTime?)GetValue(SelectedDateProperty); }
            // The bindable value is stored first, then mirrored into the picker's NullableDate.
            set { SetValue(SelectedDateProperty, value); CustomDatePicker.NullableDate = value; }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}

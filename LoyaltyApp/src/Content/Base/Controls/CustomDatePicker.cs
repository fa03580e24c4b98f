using Xamarin.Forms;

namespace LoyaltyApp.Content.Base.Controls
{
    public class CustomDatePicker : DatePicker
    {
        public int FontSizeSP 
        { 
            get => (int)GetValue(FontSizeSPProperty); 
            set => SetValue(FontSizeSPProperty, value); 
        }

        public static readonly BindableProperty FontSizeSPProperty =
            BindableProperty.Create(nameof(FontSizeSP), typeof(int), typeof(CustomDatePicker), 0, BindingMode.TwoWay);

        public System.DateTime? NullableDate
        {
            get => (System.DateTime?)GetValue(NullableDateProperty);
            set
            {
                SetValue(NullableDateProperty, value);
                UpdateDate();
            }
        }

        public static readonly BindableProperty NullableDateProperty =
            BindableProperty.Create(nameof(NullableDate), typeof(System.DateTime?), typeof(CustomDatePicker), null, BindingMode.TwoWay);

        private Color _textColor = Color.Black;

        /// <summary>
        /// With no date, the current text colour is saved and the text is shown in white; a second
        /// call with no date keeps the saved colour. When a date arrives, the saved colour comes
        /// back.
        /// </summary>
        private void UpdateDate()
        {
            if (NullableDate != null)
            {
                TextColor = _textColor;
                Date = NullableDate.Value;
            }
            else
            {
                if (TextColor != Color.White)
                {
                    _textColor = TextColor;
                }
                TextColor = Color.White;
            }
        }

        /// <summary>
        /// Bindings set NullableDate without going through its setter, so the display is refreshed
        /// here as well.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            UpdateDate();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if(propertyName == nameof(Date))
            {
                // This also runs when UpdateDate sets Date. Setting an equal value raises no
                // change, which stops the round trip.
                NullableDate = Date;
            }
            else if (propertyName == nameof(NullableDate))
            {
                // Bindings set NullableDate without going through its setter.
                UpdateDate();
            }
        }
    }
}

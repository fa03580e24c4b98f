using System.Collections;
using Xamarin.Forms;

namespace LoyaltyApp.Content.Base.Controls
{
    /// <summary>
    /// Builds one child per item of ItemsSource from ItemTemplate (through BindableLayout) and
    /// wraps them onto as many rows as needed.
    /// </summary>
    public class WrapRepeaterView : FlexLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableLayout.ItemsSourceProperty;
        public static readonly BindableProperty ItemTemplateProperty = BindableLayout.ItemTemplateProperty;

        public WrapRepeaterView()
        {
            Wrap = FlexWrap.Wrap;
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }
    }
}

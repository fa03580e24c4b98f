using System.Collections;
using Xamarin.Forms;

namespace MelreVio.App.Content
{
    /// <summary>
    /// A StackLayout with one child per item of <see cref="ItemsSource"/>, built from
    /// <see cref="ItemTemplate"/> with the item as BindingContext, through Xamarin.Forms'
    /// BindableLayout, which follows changes of the source and its contents.
    /// </summary>
    public class RepeaterView : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableLayout.ItemsSourceProperty;

        public static readonly BindableProperty ItemTemplateProperty = BindableLayout.ItemTemplateProperty;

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

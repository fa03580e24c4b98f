/*
 * Wraps every page in a two-layer Grid built once in the constructor: the InnerContent container
 * underneath and the busy layer on top. Setting InnerContent, including as XAML content, only
 * swaps what the container holds, so the busy layer and its bindings survive content changes.
 */
using Xamarin.Forms;

namespace MelreVio.App.Content.ContentPages
{
    /// <summary>
    /// Page whose Content is a Grid holding <see cref="InnerContent"/> and, above it, a
    /// semi-transparent busy layer (an ActivityIndicator and a Label with <see cref="BusyMessage"/>)
    /// that is visible while the page's IsBusy is true.
    /// </summary>
    [ContentProperty(nameof(InnerContent))]
    public class BaseContentPage : ContentPage
    {
        public static readonly BindableProperty BusyMessageProperty =
            BindableProperty.Create(nameof(BusyMessage), typeof(string), typeof(BaseContentPage));

        public static readonly BindableProperty InnerContentProperty =
            BindableProperty.Create(nameof(InnerContent), typeof(View), typeof(BaseContentPage),
                propertyChanged: (bindable, oldValue, newValue) => ((BaseContentPage)bindable)._InnerContainer.Content = (View)newValue);

        private readonly ContentView _InnerContainer = new ContentView();

        public BaseContentPage()
        {
            var indicator = new ActivityIndicator();
            // Binding with source this ties the indicator to the page's own IsBusy, whatever the
            // BindingContext is.
            indicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding(nameof(IsBusy), source: this));
            var busyLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
            busyLabel.SetBinding(Label.TextProperty, new Binding(nameof(BusyMessage), source: this));

            var busyLayer = new Grid
            {
                BackgroundColor = Color.FromHex("#40808080"),
                Children = { new StackLayout { VerticalOptions = LayoutOptions.Center, Children = { indicator, busyLabel } } }
            };
            busyLayer.SetBinding(IsVisibleProperty, new Binding(nameof(IsBusy), source: this));

            // Both children share the Grid's single cell, and the later child is drawn over the
            // earlier one, so the busy layer covers the inner content.
            Content = new Grid { Children = { _InnerContainer, busyLayer } };
        }

        public string BusyMessage
        {
            get => (string)GetValue(BusyMessageProperty);
            set => SetValue(BusyMessageProperty, value);
        }

        public View InnerContent
        {
            get => (View)GetValue(InnerContentProperty);
            set => SetValue(InnerContentProperty, value);
        }
    }
}

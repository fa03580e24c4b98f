using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace MelreVio.App.Content.ContentPages
{
    /// <summary>
    /// Popup for a push notification that arrives while the app is open. Its BindingContext is a
    /// <see cref="PushNotificationPopupViewModel"/>: icon, title and body, then one tappable
    /// Label per ActionButtons entry, whose command gets the view model as parameter. Whoever
    /// pushed it closes it (or the user, with back).
    /// </summary>
    public class PushNotificationPopupPage : PopupPage
    {
        private readonly StackLayout _Buttons = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End };

        public PushNotificationPopupPage()
        {
            var icon = new Image { WidthRequest = 40, HeightRequest = 40, HorizontalOptions = LayoutOptions.Start };
            icon.SetBinding(Image.SourceProperty, nameof(PushNotificationPopupViewModel.Icon));
            var title = new Label { FontSize = 18, FontAttributes = FontAttributes.Bold };
            title.SetBinding(Label.TextProperty, nameof(PushNotificationPopupViewModel.Title));
            var body = new Label { FontSize = 15 };
            body.SetBinding(Label.TextProperty, nameof(PushNotificationPopupViewModel.Body));

            Content = new Frame
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = 30,
                BackgroundColor = Color.White,
                Content = new StackLayout { Children = { icon, title, body, _Buttons } }
            };
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            _Buttons.Children.Clear();
            var commands = (BindingContext as PushNotificationPopupViewModel)?.ActionButtons;
            if (commands == null)
                return;

            foreach (var command in commands)
            {
                var button = new Label { Text = command.Label, Padding = 10, FontAttributes = FontAttributes.Bold };
                button.GestureRecognizers.Add(new TapGestureRecognizer { Command = command, CommandParameter = BindingContext });
                _Buttons.Children.Add(button);
            }
        }
    }
}

using System.Linq;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace MelreVio.App.Content.Controls
{
    /// <summary>
    /// Toasts: a toast is a PopupPage pushed on Rg.Plugins.Popup's PopupStack, holding a Frame at
    /// the bottom in the toast's colour with the message in a white Label. It works on top of any
    /// page and stays until the user closes it (back, or a tap on the background); a newer toast
    /// replaces one still open. Callers may be on any thread: the toast is shown on the main thread.
    /// </summary>
    public static class SnackBarFeedback
    {
        private static PopupPage _Current;

        internal static void Show(string message, Color color)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var navigation = PopupNavigation.Instance;
                if (_Current != null && navigation.PopupStack.Contains(_Current))
                    await navigation.RemovePageAsync(_Current);

                _Current = new PopupPage
                {
                    Content = new Frame
                    {
                        VerticalOptions = LayoutOptions.End,
                        Padding = 30,
                        HasShadow = false,
                        BackgroundColor = color,
                        Content = new Label { Text = message, TextColor = Color.White, FontSize = 14, HorizontalOptions = LayoutOptions.Center }
                    }
                };
                await navigation.PushAsync(_Current);
            });
        }
    }
}

// Stand-in for Rg.Plugins.Popup's PopupPage: a page shown on top of the app while it is on
// PopupNavigation.Instance.PopupStack. Nothing is drawn here; the device stand-in shows the stack.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        /// <summary>
        /// Whether a tap outside the content closes the popup (see <see cref="SendBackgroundClick"/>).
        /// </summary>
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;

        /// <summary>
        /// Kept for the XAML that sets it; the stand-in shows popups without animation.
        /// </summary>
        public IPopupAnimation Animation { get; set; }

        /// <summary>
        /// The user tapped the background around the content: the popup closes unless
        /// <see cref="CloseWhenBackgroundIsClicked"/> is false.
        /// </summary>
        public async Task SendBackgroundClick()
        {
            if (CloseWhenBackgroundIsClicked)
                await PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}

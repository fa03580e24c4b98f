/*
 * Base page that, on every appearance, runs the inherited appearance handling and then calls
 * HideToastMessage.
 */
using MelreVio.App.Content.ContentPages;
using TinyIoC;

namespace LoyaltyApp.Content.Base
{
    public class LoyaltyBaseContentPage : BaseContentPage
    {
        protected override void OnAppearing()
        {
            base.OnAppearing();

            HideToastMessage();
        }

        private void HideToastMessage()
        {
        }
    }
}

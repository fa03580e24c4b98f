/*
 * Holds the app's branding settings with built-in defaults and replaces them from a setup model in
 * Init. Init then writes the main color, plus button text and border colors picked from its
 * brightness, into the application resources; UpdateResources runs only from Init, so the
 * resources are set only after Init.
 */
using System;
using LoyaltyApp.Infrastructure.Services.LoyaltyAppSetup;
using Xamarin.Forms;

namespace LoyaltyApp.Infrastructure.LoyaltyAppSetup
{
    public class LoyaltyAppSetup
    {
        public string WelcomeText = "Log in with Facebook to get discounts and offers";
        public Color MainColor = Color.FromHex("#56d480");
        public string MenuImageUrl;
        public string LogoUrl;

        public void Init(LoyaltyAppSetupModel model)
        {
            this.MenuImageUrl = model.MenuImageUrl;
            this.LogoUrl = model.LogoUrl;
            // Copied even when null, unlike MainColor, which keeps its default when the model
            // gives none.
            this.WelcomeText = model.WelcomeText;

            if(model.MainColor != null)
            {
                this.MainColor = Color.FromHex(model.MainColor);
            }

            this.UpdateResources();
        }

        private void UpdateResources()
        {
            App.Current.Resources["MainColor"] = this.MainColor;

            var delta = this.GetColorDelta(this.MainColor);
            App.Current.Resources["ButtonTextColor"] = this.IdealTextColor(delta);
            App.Current.Resources["ButtonBorderColor"] = this.IdealBorderColor(delta);
        }

        public ImageSource LogoImageSource
        {
            get
            {
                if (!string.IsNullOrEmpty(this.LogoUrl))
                {
                    // The Uri constructor throws UriFormatException if LogoUrl is not a valid
                    // absolute URI.
                    return new UriImageSource { Uri = new Uri(LogoUrl) };
                }

                // A plain string converts implicitly to a file image source, used when no logo URL
                // is set.
                return "Icon";
            }
        }

        private Color IdealTextColor(int colorDelta)
        {
            int Threshold = 150;
            return (colorDelta <= Threshold) ? Color.White : Color.Black;
        }

        private Color IdealBorderColor(int colorDelta)
        {
            int Threshold = 240;
            return (colorDelta <= Threshold) ? Color.Transparent : Color.FromHex("#272935");
        }

        private int GetColorDelta(Color color)
        {
            // Color channels are 0–1 doubles, so the weighted sum is a brightness from 0 to 255.
            // For the default #56d480 it is 86·0.299 + 212·0.587 + 128·0.114 ≈ 164.75, truncated
            // to 164. That gives black text (above 150) and a transparent border (not above 240).
            return (int)(255 * color.R * 0.299 + 255 * color.G * 0.587 + 255 * color.B * 0.114);
        }
    }
}

/*
 * Exposes one commercial model to a page, passing its image URL through and turning its coupon
 * code into a barcode image.
 */
using System.IO;
using MelreVio.App.Content.ViewModels;
using LoyaltyApp.Infrastructure.Barcodes;
using LoyaltyApp.Infrastructure.Services.Commercial;
using TinyIoC;
using Xamarin.Forms;

namespace LoyaltyApp.Content.Commercial
{
    public class CommercialViewModel : ContentPageViewModelBase
    {
        public LoyaltyAppCommercialModel LoyaltyAppCommercial { get; set; }

        public string Image => LoyaltyAppCommercial.ImageUrl;
        /// <summary>
        /// The barcode service is resolved only when the stream is opened; a null or empty coupon
        /// code yields an empty stream, not a barcode.
        /// </summary>
        public ImageSource BarcodeImageSource => ImageSource.FromStream(() => string.IsNullOrEmpty(LoyaltyAppCommercial.CouponCode) ? new MemoryStream() : TinyIoCContainer.Current.Resolve<IBarcodeService>().GenerateBarcode(LoyaltyAppCommercial.CouponCode, 130, 130));

        public CommercialViewModel(LoyaltyAppCommercialModel loyaltyAppCommercial)
        {
            LoyaltyAppCommercial = loyaltyAppCommercial;
        }
    }
}

using System.IO;
using Android.Graphics;
using LoyaltyApp.Droid.Barcodes;
using LoyaltyApp.Infrastructure.Barcodes;
using ZXing;
using ZXing.Common;
using ZXing.Mobile;
using ZXing.Rendering;
using Xamarin.Forms;
using BarcodeFormat = ZXing.BarcodeFormat;

[assembly: Dependency(typeof(BarcodeService))]
namespace LoyaltyApp.Droid.Barcodes
{
    /// <summary>
    /// Barcode service.
    /// </summary>
    public class BarcodeService : IBarcodeService
    {
        /// <summary>
        /// Generates the barcode.
        /// </summary>
        /// <returns>The barcode.</returns>
        /// <param name="text">Text.</param>
        public Stream GenerateBarcode(string text, int width, int height, int margin = 0)
        {
            var writer = new BarcodeWriter();

            // Always a QR code, whatever the method name says.
            writer.Format = BarcodeFormat.QR_CODE;
            writer.Renderer = new BitmapRenderer();
            // Width and height are in pixels. Margin is the blank border ZXing adds around the
            // code.
            writer.Options = new EncodingOptions
            {
                Width = width,
                Height = height,
                Margin = margin
            };

            var bitmap = writer.Write(text);
            var stream = new MemoryStream();
            // PNG is lossless, so Android ignores the quality value of 100.
            bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
            // The PNG holds the code now, so the bitmap's pixels are freed at once.
            bitmap.Recycle();
            // Rewinds the stream so the caller reads from the start. The caller owns the returned
            // stream and disposes it.
            stream.Position = 0;
            return stream;
        }
    }
}

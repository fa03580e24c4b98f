/*
 * Renders text as a barcode stream of a given size; the margin defaults to 0.
 */
using System.IO;

namespace LoyaltyApp.Infrastructure.Barcodes
{
    public interface IBarcodeService
    {
        Stream GenerateBarcode(string text, int width, int height, int margin = 0);
    }
}

// Stand-in for Mono.Android's Android.Graphics.Bitmap and ZXing.Net.Mobile's Android writer
// (ZXing.Mobile): ZXing.Net encodes, BitmapRenderer draws the matrix into a Bitmap, and Compress
// writes the pixels as a real PNG.
using System.IO;
using System.IO.Compression;
using System.Text;
using Android.Graphics;
using ZXing.Common;
using ZXing.Rendering;

namespace Android.Graphics
{
    /// <summary>
    /// ARGB pixels, row by row.
    /// </summary>
    public sealed class Bitmap
    {
        int[] _Pixels;

        internal Bitmap(int width, int height, int[] pixels)
        {
            Width = width;
            Height = height;
            _Pixels = pixels;
        }

        public int Width { get; }
        public int Height { get; }

        /// <summary>
        /// Frees the pixels; the bitmap can no longer be compressed.
        /// </summary>
        public void Recycle() => _Pixels = null;

        /// <summary>
        /// Writes the bitmap as a PNG (8-bit RGBA); PNG is lossless, so the quality is not used.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            // The format argument is not read, so every call writes PNG, where Android writes JPEG
            // or WEBP when asked. After Recycle the pixel read below throws
            // NullReferenceException, unlike Android, which throws IllegalStateException for a
            // recycled bitmap.
            var raw = new byte[Height * (1 + Width * 4)];
            for (int y = 0, i = 0; y < Height; y++)
            {
                raw[i++] = 0;
                for (var x = 0; x < Width; x++)
                {
                    var argb = _Pixels[y * Width + x];
                    raw[i++] = (byte)(argb >> 16);
                    raw[i++] = (byte)(argb >> 8);
                    raw[i++] = (byte)argb;
                    raw[i++] = (byte)(argb >> 24);
                }
            }
            var zlib = new MemoryStream();
            zlib.WriteByte(0x78);
            zlib.WriteByte(0x9C);
            using (var deflate = new DeflateStream(zlib, CompressionLevel.Optimal, true))
                deflate.Write(raw, 0, raw.Length);
            uint a = 1, b = 0;
            foreach (var value in raw)
            {
                a = (a + value) % 65521;
                b = (b + a) % 65521;
            }
            WriteInt(zlib, b << 16 | a);

            stream.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new MemoryStream();
            WriteInt(header, (uint)Width);
            WriteInt(header, (uint)Height);
            header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            WriteChunk(stream, "IHDR", header.ToArray());
            WriteChunk(stream, "IDAT", zlib.ToArray());
            WriteChunk(stream, "IEND", new byte[0]);
            // Always true here, while Android returns false when the bitmap cannot be compressed
            // to the stream.
            return true;
        }

        static void WriteChunk(Stream stream, string type, byte[] data)
        {
            WriteInt(stream, (uint)data.Length);
            var chunk = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 0);
            data.CopyTo(chunk, 4);
            stream.Write(chunk, 0, chunk.Length);
            var crc = 0xFFFFFFFF;
            foreach (var value in chunk)
            {
                crc ^= value;
                for (var k = 0; k < 8; k++)
                    crc = (crc >> 1) ^ (0xEDB88320 & (0 - (crc & 1)));
            }
            WriteInt(stream, ~crc);
        }

        static void WriteInt(Stream stream, uint value)
        {
            stream.Write(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, 0, 4);
        }

        public sealed class CompressFormat
        {
            CompressFormat()
            {
            }

            public static CompressFormat Png { get; } = new CompressFormat();
        }
    }
}

namespace ZXing.Mobile
{
    public class BarcodeWriter : BarcodeWriter<Bitmap>
    {
    }

    /// <summary>
    /// Draws set modules black and the rest white, one pixel per matrix cell.
    /// </summary>
    public class BitmapRenderer : IBarcodeRenderer<Bitmap>
    {
        public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content) => Render(matrix, format, content, null);

        public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            var pixels = new int[matrix.Width * matrix.Height];
            for (var y = 0; y < matrix.Height; y++)
                for (var x = 0; x < matrix.Width; x++)
                    pixels[y * matrix.Width + x] = matrix[x, y] ? unchecked((int)0xFF000000) : -1;
            return new Bitmap(matrix.Width, matrix.Height, pixels);
        }
    }
}

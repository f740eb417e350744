/*
 * Moves pixels between GDI+ bitmaps and ArgbColor arrays. Copy redraws any image onto a new 32bpp
 * ARGB bitmap. GetPixelsFrom32BitArgbImage reads a bitmap into a row-major array, and ToBitmap
 * writes such an array back. Both pixel copies walk the locked buffer as one contiguous run of
 * 4-byte pixels, which matches the 32bpp row layout.
 */
using System.Drawing;
using System.Drawing.Imaging;
using telleLix.SDK.Core.Dithering;

namespace telleLix.SDK.Core.Helpers
{
    internal static class ImageUtilities
    {
        /// <summary>
        /// The returned bitmap is new and separate from the source, so the caller owns and disposes
        /// it; clearing to transparent leaves any area the drawing does not cover at alpha 0.
        /// </summary>
        public static Bitmap Copy(this Image image)
        {
            Bitmap bitmap = new Bitmap(image.Size.Width, image.Size.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.Transparent);
                g.PageUnit = GraphicsUnit.Pixel;
                g.DrawImage(image, new Rectangle(Point.Empty, image.Size));
            }

            return bitmap;
        }

        public static Bitmap ToBitmap(this ArgbColor[] data, Size size)
        {
            int bitmapWidth;
            int bitmapHeight;

            Bitmap bitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
            bitmapWidth = bitmap.Width;
            bitmapHeight = bitmap.Height;

            BitmapData bitmapData = bitmap.LockBits(
                       new Rectangle(0, 0, bitmapWidth, bitmapHeight),
                       ImageLockMode.ReadWrite, bitmap.PixelFormat);

            unsafe
            {
                ArgbColor* pixelData = (ArgbColor*)bitmapData.Scan0;

                for (int y = 0; y < size.Height; y++)
                {
                    for (int x = 0; x < size.Width; x++)
                    {
                        // Row-major index: for a size 10 pixels wide, pixel (3, 2) reads data[23].
                        // The data array must hold at least Width × Height entries.
                        int index = y * size.Width + x;
                        *pixelData = data[index];
                        pixelData++;
                    }
                }
            }

            bitmap.UnlockBits(bitmapData);
            return bitmap;
        }

        internal unsafe static ArgbColor[] GetPixelsFrom32BitArgbImage(this Bitmap bitmap)
        {
            int W = bitmap.Width;
            int H = bitmap.Height;
            BitmapData bitmapData1;
            ArgbColor[] pixels = new ArgbColor[W * H];
            // Requesting Format32bppArgb makes GDI+ convert bitmaps of other formats, so the
            // 4-byte walk below holds whatever the bitmap's own format is.
            bitmapData1 = bitmap.LockBits(new Rectangle(0, 0, W, H), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            ArgbColor* scan0 = (ArgbColor*)bitmapData1.Scan0;
            for (int y = 0; y < H; ++y)
            {
                for (int x = 0; x < W; ++x)
                {
                    pixels[y * W + x] = *scan0;
                    scan0++;
                }
            }

            bitmap.UnlockBits(bitmapData1);
            return pixels;
        }
    }
}

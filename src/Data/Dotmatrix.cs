/*
 * Turns a bitmap into a black-and-white dot matrix and returns it as hex text. Binarize first gets
 * a gray cutoff from OtsuThreshold. It then walks the locked 24-bit pixel data, rewriting each
 * pixel to pure white or black in place and recording 1 for dark and 0 for light. The recorded
 * bits are packed eight to a byte, first pixel in the high bit, and each byte is written as two
 * uppercase hex digits.
 */
using System.Globalization;
using System.Drawing;
using System.Drawing.Imaging;

namespace telleLix.SDK.Core.Data
{
    class Dotmatrix
    {
        #region Binarization
        /// <summary>
        /// The caller's bitmap is modified: afterwards it holds only pure black and white pixels. A
        /// null bitmap gives an empty string.
        /// </summary>
        public static unsafe string Binarize(Bitmap curBitmap)
        {
            int threshold = 0;
            string s = string.Empty;
            if (curBitmap is object)
            {
                threshold = OtsuThreshold(curBitmap);
            }
            uint nCount = 0;
            if (curBitmap == null)
            {
                return s.ToString(CultureInfo.InvariantCulture);
            }

            Rectangle rect = new Rectangle(0, 0, curBitmap.Width, curBitmap.Height);
            BitmapData data = curBitmap.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            int width = data.Width, height = data.Height;
            byte[] array = new byte[data.Height * data.Width * 2];

            byte* p = (byte*)data.Scan0;
            for (int h = 0; h < height; ++h)
            {
                for (int w = 0; w < width; ++w)
                {
                    // Gray level uses 0.299/0.587/0.114 weights; in 24bpp data p[0] is blue, p[1]
                    // green and p[2] red.
                    byte res = (byte)(0.299 * p[2] + 0.587 * p[1] + 0.114 * p[0]);
                    // Only gray strictly above the cutoff is light, so a pixel exactly at the
                    // threshold becomes black with bit 1.
                    if (res > threshold)
                    {
                        array[nCount++] = 0;
                        p[0] = p[1] = p[2] = 255;
                    }
                    else
                    {
                        array[nCount++] = 1;
                        p[0] = p[1] = p[2] = 0;
                    }
                    p += 3;
                }
                // Skips the padding at the end of each row, since Stride can be larger than
                // Width*3.
                p += data.Stride - data.Width * 3;
            }
            curBitmap.UnlockBits(data);
            for (int nCur8Pos = 0; nCur8Pos < nCount; nCur8Pos += 8)
            {
                byte nOneChar = 0;
                for (int nByteCount = 0; nByteCount < 8; ++nByteCount)
                {
                    // The shift count is 7 - nByteCount because subtraction binds tighter than <<;
                    // pixels 1,0,1,1,0,0,0,0 give 0xB0 and the text B0.
                    nOneChar = (byte)((nOneChar) + (byte)(array[nCur8Pos + nByteCount] << 7 - nByteCount));

                }
                s = s + nOneChar.ToString("X2");
            }
            return s.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Otsu's method: picks the gray level with the largest between-class variance over a
        /// histogram of all pixels except the one-pixel border, using 30/59/11 integer weights.
        /// </summary>
        private static int OtsuThreshold(Bitmap img)
        {
            int retVal = 1;

            int[] nHistogram = new int[256];
            for (int i = 0; i < 256; i++)
            {
                nHistogram[i] = 0;
            }
            int nThreshold;

            double Otsu_A;
            int nMinValue = 255, nMaxValue = 0;
            for (int x = 1; x < img.Width - 1; ++x)
            {
                for (int y = 1; y < img.Height - 1; ++y)
                {
                    Color color = img.GetPixel(x, y);
                    int val = ((((color.G * 59) + (color.R * 30) + (color.B * 11)) / 100));
                    nHistogram[val] += 1;
                    if (val > nMaxValue)
                    {
                        nMaxValue = val;
                    }
                    if (val < nMinValue)
                    {
                        nMinValue = val;
                    }
                }
            }
            Otsu_A = 0;
            double Otsu_B = Otsu_A;

            int Otsu_M = 0;
            nThreshold = 0;

            for (int i = 0; i <= 255; i++)
            {
                Otsu_A += (double)i * nHistogram[i];
                Otsu_M += nHistogram[i];
            }

            // There are no interior pixels when width or height is 2 or less; a fixed cutoff of 60
            // is returned then.
            if (Otsu_M == 0)
            {
                return 60;
            }
            double fMax = -1;
            int nScale = 0;
            // Worked case: 10 pixels at 50 and 10 at 200 score 10*10*150^2 at t=50. Every t up to
            // 199 only ties, and t=200 empties the upper class and breaks, so 50 is returned.
            for (nThreshold = 0; nThreshold < 255; ++nThreshold)
            {
                nScale += nHistogram[nThreshold];
                if (nScale == 0)
                {
                    continue;
                }
                int Otsu_N1 = Otsu_M - nScale;
                if (Otsu_N1 == 0)
                {
                    break;
                }
                Otsu_B += (double)nThreshold * nHistogram[nThreshold];
                double Otsu_Mean1 = Otsu_B / nScale;
                double Otsu_Mean2 = (Otsu_A - Otsu_B) / Otsu_N1;
                double Otsu_Value = (double)nScale * Otsu_N1 * (Otsu_Mean1 - Otsu_Mean2) * (Otsu_Mean1 - Otsu_Mean2);
                if (Otsu_Value > fMax)
                {
                    fMax = Otsu_Value;
                    retVal = nThreshold;
                }

            }

            return retVal;
        }
        #endregion
    }
}

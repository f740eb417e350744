/*
 * Reduces a bitmap to one 0/1 sample per pixel, packs the samples with a custom run-length code
 * and wraps the result in a hex command string. The decoders unpack that code back into samples.
 * BMP24_compression reads and also repaints the bitmap, then hands the sample array to
 * Compression_data, whose packet layout DeCompression_data0 and DeCompression_data both reverse in
 * the same way. Separately, the gzip helpers compress byte arrays, and strings through Base64, and
 * OtsuThreshold picks a gray level from a luminance histogram. ExcelResponse is a static pair of
 * properties shared by every caller.
 */
using telleLix.SDK.Core.Enum;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace telleLix.SDK.Core.Data
{
    public static class Compression
    {
        private static int OtsuThreshold(Bitmap img)
        {
            // Picks the gray level that maximises between-class variance over a luminance
            // histogram. Only a strictly larger score replaces the current best, so ties keep the
            // lowest level.
            int average = 1;
            int[] pixelNum = new int[256];
            for (int i = 0; i < 256; i++)
                pixelNum[i] = 0;
            int x, y, minValue = 255, maxValue = 0;
            // The outer one-pixel border is skipped, so an image narrower or shorter than three
            // pixels contributes nothing.
            for (x = 1; x < img.Width - 1; x++)
            {
                for (y = 1; y < img.Height - 1; y++)
                {
                    Color color = img.GetPixel(x, y);
                    // Integer luminance with weights 30, 59 and 11 per hundred stays within 0–255;
                    // for example, white (255,255,255) gives 255.
                    int j = (color.G * 59 + color.R * 30 + color.B * 11) / 100;
                    pixelNum[j]++;
                    if (j > maxValue) maxValue = j;
                    if (j < minValue) minValue = j;
                }
            }
            double S, L, ssb, data, ST, A1;
            int sum, total;
            ST = A1 = 0;
            total = 0;
            sum = 0;
            for (int j = 0; j <= 255; j++)
            {
                ST += (double)j * pixelNum[j];
                total += pixelNum[j];
            }
            if (total == 0)
            {
                // With no counted pixels, the method returns the fixed value 0x3c without
                // searching.
                return 0x3c;
            }
            ssb = -1;
            sum = 0;
            for (int j = 0; j < 255; j++)
            {
                sum += pixelNum[j];
                if (sum == 0)
                    continue;
                int highSum = total - sum;
                // Once every pixel lies at or below j there is no upper class left, so the search
                // stops.
                if (highSum == 0) break;
                A1 += (double)j * pixelNum[j];
                S = A1 / sum;
                L = (ST - A1) / highSum;
                // sum·highSum·(S−L)² is the between-class variance scaled by total², so no
                // division is needed to compare scores. With 10 pixels at 0 and 10 at 200, j=0
                // scores 10·10·200² = 4,000,000; levels 1–199 score the same, so the result is 0.
                data = ((double)sum) * ((double)highSum) * (S - L) * (S - L);
                if (data > ssb)
                {
                    ssb = data;
                    average = j;
                }
            }
            return average;
        }

        internal static unsafe string BMP24_compression(Bitmap img, Point loc, ESLType type)
        {
            // Produces "FC", then four 4-digit hex coordinates, an 8-digit byte count and the
            // packed data in hex. 24bpp pixels are overwritten in place with pure black or white,
            // so afterwards the caller's bitmap shows the thresholded image.
            int i = 0;
            int j = 0;
            int len1 = 0;
            string str_tmp = "";
            byte[] image = new byte[img.Width * img.Height];
            Rectangle rect = new Rectangle(0, 0, img.Width, img.Height);
            // Locked ReadWrite because the 24bpp branch writes pixels back; it is paired with
            // UnlockBits after both readers finish.
            BitmapData img_data = img.LockBits(rect, ImageLockMode.ReadWrite, img.PixelFormat);

            byte temp_8;
            /*           *
             *  24bpp    *
             *           */
            // Only 24bpp RGB and 1bpp indexed are read. Any other format leaves len1 at 0 and
            // yields a header with empty data.
            if (PixelFormat.Format24bppRgb == img.PixelFormat)
            {
                byte* pSrc8bit = (byte*)img_data.Scan0;

                for (j = 0; j < img_data.Height; j++)
                {
                    for (i = 0; i < img_data.Width; i++)
                    {
                        // Memory order in a 24bpp pixel is blue, green, red, so pSrc8bit[2] is
                        // red. Mid-gray (128,128,128) gives 128, which is above the gate, so it
                        // becomes sample 0 and white.
                        temp_8 = (byte)(0.299 * pSrc8bit[2] + 0.587 * pSrc8bit[1] + 0.114 * pSrc8bit[0]);
                        int g_mm_gGate = 125; /*根据原图的颜色更改这个亮度值，亮度大于这个值则置为背景色，即白色，反之置为黑色*/
                        if (temp_8 > g_mm_gGate)
                        {
                            image[len1++] = 0x00;
                            pSrc8bit[0] = 0xff;
                            pSrc8bit[1] = 0xff;
                            pSrc8bit[2] = 0xff;
                        }
                        else
                        {
                            image[len1++] = 0x01;
                            pSrc8bit[0] = 0x00;
                            pSrc8bit[1] = 0x00;
                            pSrc8bit[2] = 0x00;
                        }
                        pSrc8bit += 3;

                    }
                    // Skips row padding: Stride is rounded up to whole 4-byte units, so a 10-pixel
                    // row of 30 bytes with Stride 32 skips 2 bytes.
                    pSrc8bit += img_data.Stride - img_data.Width * 3;
                }
            }
            /*           *
             *  1bpp     *
             *           */
            else
            {
                len1 = 0;
                if (PixelFormat.Format1bppIndexed == img.PixelFormat)
                {
                    unsafe
                    {
                        byte* pSrc1bit = (byte*)img_data.Scan0;
                        for (j = 0; j < img_data.Height; j++)
                        {
                            for (i = 0; i < img_data.Width; i++)
                            {
                                // Pixels are packed eight per byte, most significant bit first:
                                // pixel 10 of row 2 is bit 0x20 of byte 2·Stride+1.
                                int nTemp = (j * img_data.Stride) + (i >> 3);
                                byte bIndex = (byte)(0x80 >> (byte)(i & 0x7));
                                // A set bit becomes sample 0 and a clear bit sample 1; this branch
                                // only reads the pixels and does not rewrite them.
                                if ((pSrc1bit[nTemp] & bIndex) != 0)
                                {
                                    image[len1++] = 0x00;
                                }
                                else
                                {
                                    image[len1++] = 0x01;
                                }
                            }
                        }
                    }
                }
            }
            img.UnlockBits(img_data);
            // Sizing the output to len1 is enough, because every packet Compression_data writes
            // covers at least as many samples as it has bytes.
            byte[] data_0 = new byte[len1];
            uint len_huff = Compression_data(image, data_0, (uint)len1);
            for (int n = 0; n < len_huff; n++)
            {
                str_tmp += data_0[n].ToString("X2");
            }
            /*CMD    x0 y0 x1 y1 LENDATA DATA*/
            int x0 = loc.X;
            int y0 = loc.Y;
            // The third field is x0 + Height − 1 and the fourth is y0 + Width − 1: a 100×50 image
            // at (10,20) gives FC 000A 0014 003B 0077, followed by lenData.
            int x1 = y0 + img.Width - 1;
            int x2 = x0 + img.Height - 1;
            // Counts compressed bytes at two hex characters each, not pixels.
            int lenData = str_tmp.Length / 2;
            str_tmp = "FC" + x0.ToString("X4") + y0.ToString("X4") + x2.ToString("X4") + x1.ToString("X4") + lenData.ToString("X8") + str_tmp;

            return str_tmp;
        }

        /// <summary>
        /// GZIP方式压缩byte[]数据
        /// </summary>
        /// <param name="bytes"></param>
        public static byte[] Compress(byte[] bytes)
        {
            // The gzip stream must be closed before ToArray so its final block and trailer reach
            // ms; MemoryStream.ToArray still works after that close disposes ms.
            using (var ms = new MemoryStream())
            {
                GZipStream agzip = new GZipStream(ms, CompressionMode.Compress);
                agzip.Write(bytes, 0, bytes.Length);
                agzip.Close();
                return ms.ToArray();
            }
        }

        /// <summary>
        /// GZIP方式解压缩byte[]数据
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static byte[] Decompress(byte[] bytes)
        {
            using (var ms = new MemoryStream())
            {
                using (var sm = new MemoryStream(bytes))
                {
                    // Input must be a complete gzip stream; CopyTo inflates all of it into ms
                    // before the array is taken.
                    GZipStream azip = new GZipStream(sm, CompressionMode.Decompress);
                    azip.CopyTo(ms);
                    azip.Close();
                    return ms.ToArray();

                }
            }
        }

        /// <summary>
        /// GZIP方式压缩Str字符串
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string Compress(string str)
        {
            // Encoding.Default is UTF-8 on .NET Core, so gzip sees the UTF-8 text, and the result
            // is Base64 of the gzip bytes.
            return Convert.ToBase64String(Compress(Encoding.Default.GetBytes(str)));
        }

        /// <summary>
        /// GZIP方式解压缩Str字符串
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string Decompress(string str)
        {
            // Reverses Compress(string) only when both sides use the same Encoding.Default.
            return Encoding.Default.GetString(Decompress(Convert.FromBase64String(str)));
        }

        public static void Compression_test(byte[] image)
        {
            // Overwrites the first two bytes in place; an array shorter than two throws
            // IndexOutOfRangeException.
            image[0] = 0xAA;
            image[1] = 0xBB;
        }

        public static uint Compression_data(byte[] input, byte[] output, uint length)
        {
            // Packs length samples from input into output and returns the number of bytes written.
            // At each position it measures the current run, capped at 65535, and chooses one of
            // four packets by that length. Bit 7 marks a literal, bit 6 carries a sample value,
            // and the low six bits hold either literal bits or a run count. Any nonzero sample
            // counts as 1.
            uint i = 0;
            uint j = 0;
            byte p1 = 0;
            byte p2 = 0;
            byte p_sum = 0;
            byte p_bit = 0;
            uint len = 0;
            for (i = 0; i < length; i++)
            {
                int pp = input[i];
                int qq = input[i];
                p1 = 0;
                p2 = 0;
                p_sum = 0;
                p_bit = (byte)pp;
                j = 0;
                // Counts how many equal samples start at i; j is at least 1 when this loop ends.
                while ((i + j) < length)
                {
                    qq = input[(int)(i + j)];
                    if (pp == qq)
                    {
                        if (j < 65535)
                            j++;
                        else break;
                    }
                    else break;
                }
                // A run shorter than 7 is emitted as a literal: bit 6 holds sample i and bits 5
                // down to 0 hold the next six. For example, 1,0,1,1,0,0,0 gives 0xC0 | 0x18 =
                // 0xD8, and any bits past the end of input stay 0.
                if (j < 7)/*压缩6个连续 1B */
                {
                    p1 = 1;
                    p2 = 0;
                    p_sum = 0;
                    j = 0;
                    while (j < 7 && (i + j) < length)
                    {
                        pp = input[(int)(i + j)];
                        if (pp != 0) p_bit = 1;
                        else p_bit = 0;
                        if (j == 0) p2 = p_bit;
                        else p_sum |= (byte)(p_bit << (byte)(6 - j));
                        pp = input[(int)(i + j)];
                        j++;
                    }
                    output[len++] = (byte)((p1 << 7) + (p2 << 6) + p_sum);
                    // Together with the loop's i++, this advances seven samples even if the run
                    // continues into them.
                    i = i + 6;
                }
                else if (j <= 31)/*0 1B*/
                {
                    // A run of 7–31 fits in the low six bits directly: twenty 1s give 0x40 + 20 =
                    // 0x54. Because these counts start at 7, low-bit values 1 and 0 stay free to
                    // flag the longer forms.
                    p1 = 0;
                    if (pp != 0) p_bit = 1;
                    else p_bit = 0;
                    p2 = p_bit;
                    p_sum = (byte)j;
                    output[len++] = (byte)((p1 << 7) + (p2 << 6) + p_sum);
                    // Together with the loop's i++, this moves i past the whole run.
                    i = i + j - 1;
                }
                else if (j <= 255)/*0 2B*/
                {
                    p1 = 0;
                    if (pp != 0) p_bit = 1;
                    else p_bit = 0;
                    p2 = p_bit;
                    // Low bits of 1 mean one count byte follows: 200 zeros give 0x01, 0xC8.
                    p_sum = 1;
                    output[len++] = (byte)((p1 << 7) + (p2 << 6) + p_sum);
                    output[len++] = (byte)(j & 0x00ff);
                    i = i + j - 1;
                }
                else/*0 3B*/
                {
                    p1 = 0;
                    if (pp != 0) p_bit = 1;
                    else p_bit = 0;
                    p2 = p_bit;
                    // Low bits of 0 mean a 16-bit count follows, low byte first: 1000 ones give
                    // 0x40, 0xE8, 0x03.
                    p_sum = 0;
                    output[len++] = (byte)((p1 << 7) + (p2 << 6) + p_sum);
                    output[len++] = (byte)(j & 0x00ff);
                    output[len++] = (byte)((j >> 8) & 0x00ff);
                    i = i + j - 1;
                }
            }
            return len;
        }

        public static byte[] DeCompression_data0(byte[] image, uint len, uint length)
        {
            // Reverses Compression_data: reads len packet bytes and rebuilds length samples as 0
            // or 1. Bits are first written MSB-first into data2, then spread one sample per byte
            // into data1. Writing stops at length, so the padding bits of a final literal are
            // dropped.
            byte[] data1 = new byte[length];
            byte[] data2 = new byte[(length + 7) >> 3];
            int i = 0, j = 0, ll, k = 0;
            byte pp;
            ll = 0;
            for (i = 0; i < len; i++)
            {
                if ((image[i] & 0x80) != 0)
                {
                    j = 0;
                    while (j < 7 && ll < length)
                    {
                        if ((image[i] & (0x1 << (6 - j))) != 0)
                        {
                            data2[ll / 8] |= (byte)(0x1 << (7 - ll % 8));
                            ll++;
                        }
                        else
                        {
                            data2[ll / 8] &= (byte)(~(0x1 << (7 - ll % 8)));
                            ll++;
                        }
                        j++;
                    }
                }
                else if ((image[i] & 0x3f) >= 7)
                {
                    // Low six bits of 7 or more are the run count itself.
                    pp = (byte)(image[i] & 0x40);
                    k = (image[i] & 0x3f);
                    j = 0;
                    while (j < k && ll < length)
                    {
                        if ((pp) > 0)
                        {
                            data2[ll / 8] |= (byte)(0x1 << (7 - ll % 8));
                            ll++;
                        }
                        else
                        {
                            data2[ll / 8] &= (byte)(~(0x1 << (7 - ll % 8)));
                            ll++;
                        }
                        j++;
                    }
                }
                else if ((image[i] & 0x3f) == 1)
                {
                    pp = (byte)(image[i] & 0x40);
                    // Code 1 takes its count from the next byte, which must be present in image; i
                    // then skips that byte.
                    k = image[i + 1];
                    j = 0;
                    while (j < k && ll < length)
                    {
                        if ((pp) > 0)
                        {
                            data2[ll / 8] |= (byte)(0x1 << (7 - ll % 8));
                            ll++;
                        }
                        else
                        {
                            data2[ll / 8] &= (byte)(~(0x1 << (7 - ll % 8)));
                            ll++;
                        }
                        j++;
                    }
                    i = i + 1;
                }
                else
                {
                    pp = (byte)(image[i] & 0x40);
                    // Every other low-bit value, including the 0 the encoder writes, reads a
                    // little-endian 16-bit count from the next two bytes.
                    k = (image[i + 2] << 8) + image[i + 1];
                    j = 0;
                    while (j < k && ll < length)
                    {
                        if ((pp) > 0)
                        {
                            data2[ll / 8] |= (byte)(0x1 << (7 - ll % 8));
                            ll++;
                        }
                        else
                        {
                            data2[ll / 8] &= (byte)(~(0x1 << (7 - ll % 8)));
                            ll++;
                        }
                        j++;
                    }
                    i = i + 2;
                }
            }
            for (i = 0; i < length; i = i + 8)
            {

                j = 0;
                while (j < 8 && (i + j) < data1.Length)
                {
                    // Since i steps by 8, (i + j) / 8 is this group's byte, and bit 7 − j is the
                    // same bit that ll % 8 selected when writing.
                    if ((data2[(i + j) / 8] & (0x1 << (7 - j))) != 0) data1[i + j] = 1;
                    else data1[i + j] = 0;
                    j++;
                }
            }
            return data1;
        }

        public static byte[] DeCompression_data(byte[] image, uint len, uint length)
        {
            // Decodes in the same way as DeCompression_data0, step for step.
            byte[] data1 = new byte[length];
            byte[] data2 = new byte[(length + 7) >> 3];
            int i = 0, j = 0, ll, k = 0;
            byte pp;
            ll = 0;
            for (i = 0; i < len; i++)
            {
                if ((image[i] & 0x80) != 0)
                {
                    j = 0;
                    while (j < 7 && ll < length)
                    {
                        if ((image[i] & (0x1 << (6 - j))) != 0)
                        {
                            data2[ll / 8] |= (byte)(0x1 << (7 - ll % 8));
                            ll++;
                        }
                        else
                        {
                            data2[ll / 8] &= (byte)(~(0x1 << (7 - ll % 8)));
                            ll++;
                        }
                        j++;
                    }
                }
                else if ((image[i] & 0x3f) >= 7)
                {
                    pp = (byte)(image[i] & 0x40);
                    k = (image[i] & 0x3f);
                    j = 0;
                    while (j < k && ll < length)
                    {
                        if ((pp) > 0)
                        {
                            data2[ll / 8] |= (byte)(0x1 << (7 - ll % 8));
                            ll++;
                        }
                        else
                        {
                            data2[ll / 8] &= (byte)(~(0x1 << (7 - ll % 8)));
                            ll++;
                        }
                        j++;
                    }
                }
                else if ((image[i] & 0x3f) == 1)
                {
                    pp = (byte)(image[i] & 0x40);
                    k = image[i + 1];
                    j = 0;
                    while (j < k && ll < length)
                    {
                        if ((pp) > 0)
                        {
                            data2[ll / 8] |= (byte)(0x1 << (7 - ll % 8));
                            ll++;
                        }
                        else
                        {
                            data2[ll / 8] &= (byte)(~(0x1 << (7 - ll % 8)));
                            ll++;
                        }
                        j++;
                    }
                    /*the suffix i++*/
                    i = i + 1;
                }
                else
                {
                    pp = (byte)(image[i] & 0x40);
                    k = (image[i + 2] << 8) + image[i + 1];
                    j = 0;
                    while (j < k && ll < length)
                    {
                        if ((pp) > 0)
                        {
                            data2[ll / 8] |= (byte)(0x1 << (7 - ll % 8));
                            ll++;
                        }
                        else
                        {
                            data2[ll / 8] &= (byte)(~(0x1 << (7 - ll % 8)));
                            ll++;
                        }
                        j++;
                    }
                    /*the suffix i++*/
                    i = i + 2;
                }
            }
            for (i = 0; i < length; i = i + 8)
            {

                j = 0;
                while (j < 8 && (i + j) < data1.Length)
                {
                    if ((data2[(i + j) / 8] & (0x1 << (7 - j))) != 0) data1[i + j] = 1;
                    else data1[i + j] = 0;
                    j++;
                }
            }
            return data1;
        }

        /// <summary>
        /// Being static, every caller in the process reads and writes the same IsSuccess and
        /// Message pair.
        /// </summary>
        public static class ExcelResponse
        {
            /// <summary>
            /// 成功标志
            /// </summary>
            public static bool IsSuccess { get; set; }

            /// <summary>
            /// 结果描述
            /// </summary>
            public static string Message { get; set; }
        }
    }
}

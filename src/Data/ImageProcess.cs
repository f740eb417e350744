/*
 * Converts a bitmap into the text command that carries its pixels to a display of a given type.
 * GetImageData looks up the type's pixel size and color with GetSize and GetColor. It copies the
 * image's top-left part onto a white 24-bit canvas whose width is padded to a multiple of eight,
 * then splits the pixels into a black plane and, for red types, a red plane. Each plane is
 * hex-encoded by GetCompress and framed with a code from GetCMD, an area from GetCmdParam or
 * GetCmdRedParam, and an optional length from WriteCompressContent. The ImageOption built at the
 * start is passed by reference to each step, so they all share one compression and first-packet
 * setting.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Text;
using telleLix.SDK.Core.Enum;
using telleLix.SDK.Core.Entity;
using System.Runtime.InteropServices;

namespace telleLix.SDK.Core.Data
{
    public static class ImageProcess
    {
        /// <summary>
        /// Panel resolution in pixels: W columns by H rows.
        /// </summary>
        private struct ESLSize
        {
            public int W { get; set; }

            public int H { get; set; }
        }

        private static ESLSize E154H = new ESLSize { W = 200, H = 200 };
        private static ESLSize E154 = new ESLSize { W = 152, H = 152 };
        private static ESLSize E213 = new ESLSize { W = 212, H = 104 };
        private static ESLSize E213H = new ESLSize { W = 250, H = 122 };
        private static ESLSize E266 = new ESLSize { W = 296, H = 152 };
        private static ESLSize E290 = new ESLSize { W = 292, H = 128 };
        private static ESLSize E420 = new ESLSize { W = 400, H = 300 };
        private static ESLSize E430 = new ESLSize { W = 522, H = 152 };
        private static ESLSize E437 = new ESLSize { W = 480, H = 176 };
        private static ESLSize E580 = new ESLSize { W = 648, H = 480 };
        private static ESLSize E750 = new ESLSize { W = 640, H = 384 };
        private static ESLSize E750H = new ESLSize { W = 800, H = 480 };
        private static ESLSize E1160 = new ESLSize { W = 960, H = 640 };
        private static ESLSize E1250 = new ESLSize { W = 652, H = 492 };

        /// <summary>
        /// Settings for one GetImageData call, read by GetCMD, GetCompress and
        /// WriteCompressContent.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct ImageOption
        {
            public bool isCompress;
            public ESLType type;
            public bool isFirst;
        }
        /// <summary>
        /// top and left place the image on the panel in pixels. On any exception, including a null
        /// image, the error is logged and an empty string is returned.
        /// </summary>
        internal unsafe static string GetImageData(uint top, uint left, Bitmap img, ESLType type, bool isFirst, bool isCompress = true)
        {
            var option = new ImageOption
            {
                isCompress = isCompress,
                type = type,
                isFirst = isFirst
            };
            try
            {
                if (img is null)
                {
                    throw new SDKException(Result.InvalidData, "Image data is null.");
                }
                var esl = GetSize(option.type);
                var color = GetColor(option.type);
                var tmpTop = (int)top;
                var tmpLeft = (int)left;
                //调整图片像素 开始
                var height = (esl.H > img.Height + tmpTop) ? img.Height + tmpTop : esl.H;
                // Clamps the area to the panel: height = min(esl.H, img.Height + top), and the
                // drawn height is that minus top. A 300-row image at top 20 on a 104-row panel
                // draws 84 rows; width works the same way.
                var width = (esl.W > img.Width + tmpLeft) ? img.Width + tmpLeft : esl.W;
                var tmpHeight = height - tmpTop;
                var tmpWidth = width - tmpLeft;
                // Rounds the width up to whole bytes, so 100 columns become 104; columns past the
                // source image's edge stay white from Clear.
                if (tmpWidth % 8 > 0)
                {
                    tmpWidth = (tmpWidth / 8 + 1) * 8;
                }
                using Bitmap bitmap = new Bitmap(tmpWidth, tmpHeight, PixelFormat.Format24bppRgb);
                Graphics graphics = Graphics.FromImage(bitmap);
                graphics.Clear(Color.White);
                // Copies the image's top-left tmpWidth by tmpHeight pixels 1:1 with no scaling;
                // top and left are not applied here and only go into the area fields.
                graphics.DrawImage(img, new Rectangle(0, 0, tmpWidth, tmpHeight), new Rectangle(0, 0, tmpWidth, tmpHeight), GraphicsUnit.Pixel);
                graphics.Dispose();
                //调整图片像素 结束

                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
                var stride = data.Stride;
                // Bytes left after a row's last pixel, added to p at each row end.
                int offset = stride - bitmap.Width * 3;
                // Stays true until a red pixel is found, so a red type can still send only the
                // black plane.
                var noRed = true;
                byte[] bmRed = new byte[tmpHeight * tmpWidth];
                byte[] bmBlack = new byte[tmpHeight * tmpWidth];
                byte* p = (byte*)data.Scan0;

                byte dot = 1;
                byte blank = 0;
                if (color == FontColor.Red)
                {

                    for (var h = 0; h < tmpHeight; ++h)
                    {
                        for (var w = 0; w < tmpWidth; ++w)
                        {
                            // A red pixel sets only the red plane, so the two planes never mark
                            // the same dot.
                            if (isRedPoint(p))
                            {
                                bmRed[h * tmpWidth + w] = dot;
                                bmBlack[h * tmpWidth + w] = blank;
                                noRed = false;
                            }
                            else
                            {
                                bmBlack[h * tmpWidth + w] = !isLightPoint(p) ? dot : blank;
                                bmRed[h * tmpWidth + w] = blank;
                            }
                            p += 3;
                        }
                        p += offset;
                    }
                }
                else
                {
                    for (var h = 0; h < tmpHeight; ++h)
                    {
                        for (var w = 0; w < tmpWidth; ++w)
                        {
                            bmBlack[h * tmpWidth + w] = !isLightPoint(p) ? dot : blank;
                            p += 3;
                        }
                        p += offset;
                    }
                }
                bitmap.UnlockBits(data);

                string bmBlackStr = GetCompress(bmBlack, ref option);
                // Bitwise | on two bools acts as OR, evaluating both sides. ESL750RP always sends
                // both planes, even when there are no red pixels.
                if ((color == FontColor.Black | noRed) && option.type != ESLType.ESL750RP)
                {
                    return $"{GetCMD("02", ref option)}{GetCmdParam(tmpTop, tmpLeft, tmpHeight, tmpWidth)}{WriteCompressContent(bmBlackStr, ref option)}";
                }
                else
                {
                    string bmRedStr = GetCompress(bmRed, ref option);
                    // The red plane gets code 03 only when neither compression nor first packet is
                    // set; otherwise GetCMD gives both planes the same code.
                    return $"{GetCMD("02", ref option)}{GetCmdParam(tmpTop, tmpLeft, tmpHeight, tmpWidth)}{WriteCompressContent(bmBlackStr, ref option)}{GetCMD("03", ref option)}{GetCmdRedParam(tmpTop, tmpLeft, tmpHeight, tmpWidth)}{WriteCompressContent(bmRedStr, ref option)}";
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("IP->GID:", ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// Returns a new bitmap twice as wide and tall, resampled with high-quality settings. The
        /// input bitmap is disposed, so callers must not use it afterwards.
        /// </summary>
        internal static Bitmap X2(Bitmap bitmap)
        {
            int width = bitmap.Width * 2;
            int height = bitmap.Height * 2;
            Bitmap bitmap2 = new Bitmap(width, height);
            Graphics graphics = Graphics.FromImage(bitmap2);
            graphics.InterpolationMode = InterpolationMode.High;
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            graphics.CompositingQuality = CompositingQuality.HighQuality;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.DrawImage(bitmap, new Rectangle(0, 0, width, height), new Rectangle(0, 0, bitmap.Width, bitmap.Height), GraphicsUnit.Pixel);
            graphics.Dispose();
            bitmap.Dispose();
            return bitmap2;
        }

        private static ESLSize GetSize(ESLType type)
        {
            switch (type)
            {
                case ESLType.ESL154R:
                case ESLType.ESL154:
                    return E154;
                case ESLType.ESL213R:
                case ESLType.ESL213:
                case ESLType.ESL213Y:
                case ESLType.ESL213N:
                    return E213;
                case ESLType.ESL213RH:
                case ESLType.ESL213HL:
                case ESLType.ESL213H:
                    return E213H;
                case ESLType.ESL290R:
                case ESLType.ESL290:
                case ESLType.ESL290Y:
                case ESLType.ESL290RL:
                    return E290;
                case ESLType.ESL420R:
                case ESLType.ESL420Y:
                case ESLType.ESL420:
                case ESLType.ESL420RW:
                    return E420;
                case ESLType.ESL430R:
                    return E430;
                case ESLType.ESL437R:
                    return E437;
                case ESLType.ESL750R:
                case ESLType.ESL750:
                case ESLType.ESL750Y:
                case ESLType.ESL750RP:
                    return E750;
                case ESLType.ESL750RM:
                case ESLType.ESL750RH:
                case ESLType.ESL750RM2:
                    return E750H;
                case ESLType.ESL1160R:
                    return E1160;
                case ESLType.ESL1250R:
                    return E1250;
                case ESLType.ESL154RH:
                    return E154H;
                case ESLType.ESL266R:
                    return E266;
                case ESLType.ESL580R:
                    return E580;
                // Unlisted types fall back to E290's size.
                default:
                    return E290;
            }
        }


        private static FontColor GetColor(ESLType type)
        {
            switch (type)
            {
                case ESLType.ESL213:
                case ESLType.ESL290:
                case ESLType.ESL750:
                case ESLType.ESL420:
                case ESLType.ESL154:
                case ESLType.ESL213N:
                case ESLType.ESL213HL:
                case ESLType.ESL213H:
                    return FontColor.Black;
                case ESLType.ESL154R:
                case ESLType.ESL213R:
                case ESLType.ESL290R:
                case ESLType.ESL420R:
                case ESLType.ESL750R:
                case ESLType.ESL1250R:
                case ESLType.ESL266R:
                case ESLType.ESL580R:
                case ESLType.ESL213RH:
                case ESLType.ESL154RH:
                case ESLType.ESL437R:
                case ESLType.ESL1160R:
                case ESLType.ESL750RP:
                case ESLType.ESL750RM:
                case ESLType.ESL420RW:
                case ESLType.ESL430R:
                case ESLType.ESL750RH:
                case ESLType.ESL750RM2:
                case ESLType.ESL290RL:
                    return FontColor.Red;
                // Unlisted types are treated as black-only.
                default:
                    return FontColor.Black;
            }
        }


        /// <summary>
        /// Compression takes priority over isFirst: compressed data gives FB for ESL1250R and FC
        /// otherwise. Uncompressed first data gives FD or FE, and anything else returns the given
        /// code.
        /// </summary>
        private static string GetCMD(string code, ref ImageOption option)
            => option.isCompress ? option.type == ESLType.ESL1250R ? "FB" : "FC" : option.isFirst ? option.type == ESLType.ESL1250R ? "FD" : "FE" : code;

        /// <summary>
        /// Area as four 4-digit hex fields: top, left, then bottom and right, both inclusive. Top
        /// 0, left 0, 104 rows and 216 columns give 00000000006700D7.
        /// </summary>
        internal static string GetCmdParam(int hMin, int wMin, int H, int W)
              => $"{hMin:X4}{wMin:X4}{(hMin + H - 1):X4}{(wMin + W - 1):X4}";
        /// <summary>
        /// Same fields, but each row value is cut to three hex digits behind a leading 8. While the
        /// row is below 0x1000, this reads as 0x8000 plus the row, so top 0 gives 8000.
        /// </summary>
        internal static string GetCmdRedParam(int hMin, int wMin, int H, int W)
              => $"8{hMin:X3}{wMin:X4}8{(hMin + H - 1):X3}{(wMin + W - 1):X4}";

        private static string WriteCompressContent(string content, ref ImageOption option)
        {
            // Content is hex text, so length/2 is its byte count; 300 characters get the prefix
            // 00000096.
            return (option.isCompress ? (content.Length / 2).ToString("X8") : "") + content;
        }

        /// <summary>
        /// Hex-encodes a plane of 0/1 values in one of two ways. It either uses
        /// Compression.Compression_data and keeps only the returned byte count, or packs eight
        /// values per byte with the first in the high bit.
        /// </summary>
        private static string GetCompress(byte[] plane, ref ImageOption option)
        {
            StringBuilder compress = new StringBuilder();
            if (option.isCompress)
            {
                byte[] buffer = new byte[plane.Length];
                uint count = Compression.Compression_data(plane, buffer, (uint)plane.Length);
                for (int k = 0; k < count; k++)
                {
                    compress.AppendFormat("{0:X2}", buffer[k]);
                }
            }
            else
            {
                byte t = 0;
                int c = 0;
                foreach (var item in plane)
                {
                    if (c == 8)
                    {
                        compress.AppendFormat("{0:X2}", t);
                        t = 0;
                        c = 0;
                    }
                    t = (byte)((t << 1) | item);
                    c++;
                }
                // A leftover group of fewer than eight bits is written unshifted, so 1,0,1 becomes
                // 05. Planes from GetImageData have widths padded to eight and never leave such a
                // group.
                if (c > 0) compress.AppendFormat("{0:X2}", t);
            }
            return compress.ToString();
        }

        /// <summary>
        /// Strong red in 24bpp blue-green-red order: red above 200, green and blue below 70.
        /// </summary>
        internal unsafe static bool isRedPoint(byte* p) => p[2] > 200 && p[1] < 70 && p[0] < 70;
        /// <summary>
        /// Fixed-point luma: the weights sum to 65536, so &gt;&gt;16 gives a 0-255 gray. Pure red
        /// gives 76 and counts as dark.
        /// </summary>
        internal unsafe static bool isLightPoint(byte* p) => (byte)((p[2] * 19595 + p[1] * 38469 + p[0] * 7472) >> 16) > 125;
    }
}

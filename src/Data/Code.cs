/*
 * Turns text into uppercase hex strings in a chosen encoding and checks each encoded piece against
 * fixed code ranges. Code encodes one char at a time and passes each hex piece to Verify, which
 * parses it as a base-16 integer and tests it against inclusive Min–Max ranges. A piece that fails
 * is replaced by REPLACE_ISO or REPLACE_UNICODE rather than dropped. ToGB2312 sends chars matched
 * by STRING_ISO through ToISO8859_15, so both share the same ASCII range check.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace telleLix.SDK.Core.Data
{
    /// <summary>
    /// 编码
    /// </summary>
    static class Code
    {
        /// <summary>
        /// 无效编码
        /// </summary>
        private const string REPLACE_ISO = "2A";

        /// <summary>
        /// 无效编码UNICODE
        /// </summary>
        private const string REPLACE_UNICODE = "002A";

        /// <summary>
        /// ASCII编码
        /// </summary>
        private const string STRING_ISO = @"^['""!@#\$%¥€^&\*\(\)_+\-=|\\~`\<\>,\.\?:;{}\[\]\/A-Za-z0-9 ]$";

        /// <summary>
        /// 编码
        /// </summary>
        private const string UNICODE_GB2312 = "GB2312";

        /// <summary>
        /// 编码
        /// </summary>
        private const string UNICODE_ISO8859 = "iso-8859-15";

        /// <summary>
        /// 数字转十六进制字符串
        /// </summary>
        /// <param name="data">数字字符串</param>
        /// <returns></returns>
        internal static string ConvertIntStringToHex(string data)
        {
            // Formats a decimal unsigned integer as at least two uppercase hex digits: "5" gives
            // "05", "255" gives "FF", "4096" gives "1000".
            if (data == null)
            {
                throw new Exception("InvalidData");
            }

            try
            {
                uint number;
                if (!uint.TryParse(data, out number))
                {

                    // Negative, non-numeric or above-uint.MaxValue text yields "00" instead of an
                    // exception.
                    return "00";
                }
                return number.ToString("X2");
            }
            catch (Exception ex)
            {
                // Rethrows with the inner exception's text as the message, without attaching it as
                // InnerException.
                throw new Exception(ex.ToString());
            }
        }

        /// <summary>
        /// GB2312 编码
        /// </summary>
        /// <param name="value">字符串</param>
        /// <returns>十六进制字符串</returns>
        internal static string ToGB2312(string value)
        {
            // Chars matched by STRING_ISO go through ToISO8859_15 as one byte and all others
            // through GB2312, so "A中" becomes "41D6D0".
            StringBuilder sbResult = new StringBuilder();

            try
            {
                foreach (var item in value.Select(c => c.ToString(CultureInfo.InvariantCulture)))
                {
                    if (IsAscii(item))
                    {
                        sbResult.Append(ToISO8859_15(item));
                        continue;
                    }

                    var bytes = Encoding.GetEncoding(UNICODE_GB2312).GetBytes(item);
                    var temp = new StringBuilder();
                    // All bytes of the char are joined so that Verify tests the whole code as one
                    // number.
                    foreach (var ch in bytes.Select(ch => ch.ToString("X2")))
                    {
                        temp.Append(ch);
                    }

                    // Only A1A1 through FEFE pass; a single-byte result such as 3F falls below
                    // that and becomes 2A.
                    sbResult.Append(!Verify.IsGB2312(temp.ToString()) ? REPLACE_ISO : temp.ToString());
                }
                return sbResult.ToString();
            }
            catch (Exception ex)
            {
                // Any failure, including a null value or an unknown encoding name, surfaces as
                // this wrapping exception.
                throw new Exception("编码解析错误", ex);
            }
        }

        /// <summary>
        /// ISO/IEC-8859-15(LATIN-9) 编码
        /// </summary>
        /// <param name="value">字符串</param>
        /// <returns>十六进制字符串</returns>
        internal static string ToISO8859_15(string value)
        {
            StringBuilder sbResult = new StringBuilder();
            byte[] bytes;

            try
            {
                // Each byte is checked alone against RangeASCII, so under Latin-9 'A' gives 41, €
                // gives A4 and ¥ gives A5, while é (E9) becomes 2A.
                bytes = Encoding.GetEncoding(UNICODE_ISO8859).GetBytes(value);
                foreach (var s in bytes.Select(ch => ch.ToString("X2")))
                {
                    sbResult.Append(!Verify.IsASCII(s) ? REPLACE_ISO : s);
                }
                return sbResult.ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("编码解析错误", ex);
            }
        }

        /// <summary>
        /// Unicode 第一种方式
        /// </summary>
        /// <param name="value">字符</param>
        /// <returns></returns>
        internal static string ToUnicode1(string value)
        {
            // Encoding.Unicode yields little-endian bytes, so printing buffer[1] first gives the
            // code unit big-endian: 中 becomes 4E2D. RangeUnicode1 spans 0000–FFFF, so every char
            // passes unchanged.
            char[] chs = value.ToCharArray();
            StringBuilder stringBlock = new StringBuilder();

            foreach (var temp in chs.Select(ch => Encoding.Unicode.GetBytes(ch.ToString(CultureInfo.InvariantCulture)))
                .Select(buffer => string.Format("{0:X2}{1:X2}", buffer[1], buffer[0])))
            {
                stringBlock.Append(!Verify.IsUnicode1(temp) ? REPLACE_UNICODE : temp);
            }

            return stringBlock.ToString();
        }

        /// <summary>
        /// Unicode 第二种方式
        /// </summary>
        /// <param name="value">字符</param>
        /// <returns></returns>
        internal static string ToUnicode2(string value)
        {
            // Same conversion as ToUnicode1 but checked against RangeUnicode2: 'A' stays 0041,
            // while 中 (4E2D) lies in no listed range and becomes 002A.
            char[] chs = value.ToCharArray();
            StringBuilder stringBlock = new StringBuilder();

            foreach (var temp in chs.Select(ch => Encoding.Unicode.GetBytes(ch.ToString(CultureInfo.InvariantCulture)))
                .Select(buffer => string.Format("{0:X2}{1:X2}", buffer[1], buffer[0])))
            {
                stringBlock.Append(!Verify.IsUnicode2(temp) ? REPLACE_UNICODE : temp);
            }

            return stringBlock.ToString();
        }

        /// <summary>
        /// 是否为ASCII编码
        /// </summary>
        /// <param name="str">字符</param>
        /// <returns></returns>
        private static bool IsAscii(string str)
        {
            // A new Regex is built on each call; because of the anchors, only a one-character
            // string can match.
            Regex regex = new Regex(STRING_ISO);
            return regex.IsMatch(str);
        }

        /// <summary>
        /// Unicode转字符串
        /// </summary>
        /// <param name="srcText"></param>
        /// <returns></returns>
        private static string UnicodeToString(string srcText)
        {
            string dst = string.Empty;
            string src = srcText;
            for (int i = 0; i <= srcText.Length / 6 - 1; i++)
            {
                string t = src.Substring(0, 6).Substring(2);
                src = src.Substring(6);
                byte[] bytes = new byte[2];
                bytes[1] = byte.Parse(int.Parse(t.Substring(0, 2), System.Globalization.NumberStyles.HexNumber).ToString(CultureInfo.InvariantCulture));
                bytes[0] = byte.Parse(int.Parse(t.Substring(2, 2), System.Globalization.NumberStyles.HexNumber).ToString(CultureInfo.InvariantCulture));
                dst += Encoding.Unicode.GetString(bytes);
            }
            return dst;
        }
    }

    /// <summary>
    /// 文本验证
    /// </summary>
    static class Verify
    {
        /// <summary>
        /// ASCII
        /// </summary>
        static List<HexRange> RangeASCII = new List<HexRange>() { new HexRange() { Min = 0x20, Max = 0x7F }, new HexRange() { Min = 0xA4, Max = 0xA5 } };

        /// <summary>
        /// GB2312
        /// </summary>
        static List<HexRange> RangeGB2312 = new List<HexRange>() { new HexRange() { Min = 0xA1A1, Max = 0xFEFE } };

        /// <summary>
        /// Unicode BlockBasic
        /// </summary>
        static List<HexRange> RangeUnicode1 = new List<HexRange>() { new HexRange() { Min = 0x0000, Max = 0xFFFF } };

        /// <summary>
        /// Unicode BlockExtended
        /// </summary>
        static List<HexRange> RangeUnicode2 = new List<HexRange>() { 
            new HexRange() { Min = 0x0020, Max = 0x007F},  //BlockBasic-ASCII
            new HexRange() { Min = 0x00A0, Max = 0x017F},  //Latin-1 Supplement-Latin Extended-A
            new HexRange() { Min = 0x01A0, Max = 0x01CF},  //Latin Extended-B
            new HexRange() { Min = 0x01F0, Max = 0x01FF},  //Latin Extended-B
            new HexRange() { Min = 0x0210, Max = 0x021F},  //Latin Extended-B
            new HexRange() { Min = 0x1EA0, Max = 0x1EFF},  //Latin Extended Additional
            new HexRange() { Min = 0x0370, Max = 0x03CF},  //Greek and Coptic
            new HexRange() { Min = 0x0400, Max = 0x045F},  //Cyrillic
            new HexRange() { Min = 0x0490, Max = 0x04FF},  //Cyrillic
            new HexRange() { Min = 0x0600, Max = 0x06FF},  //Arabic
            new HexRange() { Min = 0xFB50, Max = 0xFBFF},  
            new HexRange() { Min = 0xFE70, Max = 0xFEFF},
            new HexRange() { Min = 0x0590, Max = 0x05FF},  //Hebrew
            new HexRange() { Min = 0xFB1D, Max = 0xFB4F},
            new HexRange() { Min = 0x0E00, Max = 0x0E5F}//Thai
        };

        /// <summary>
        /// 检测是否在指定编码范围
        /// </summary>
        /// <param name="ranges">待检测范围</param>
        /// <param name="hexcode">检测的十六进制字符串</param>
        /// <returns>检测结果：true通过，false未通过</returns>
        private static bool IsRange(List<HexRange> ranges, string hexcode)
        {
            // Passes if any range contains the parsed value, with both ends inclusive; "D6D0" is
            // 54992, which is inside RangeGB2312. Non-hex text throws FormatException, and more
            // than eight digits overflow.
            int code = Convert.ToInt32(hexcode, 16);
            List<HexRange> l = ranges.FindAll(p => code >= p.Min && code <= p.Max);
            return l.Count > 0;
        }

        /// <summary>
        /// Accepts 20–7F and A4–A5, the bytes ToISO8859_15 keeps.
        /// </summary>
        public static bool IsASCII(string value)
        {
            return IsRange(RangeASCII, value);
        }

        public static bool IsGB2312(string value)
        {
            return IsRange(RangeGB2312, value);
        }

        public static bool IsUnicode1(string value)
        {
            return IsRange(RangeUnicode1, value);
        }

        public static bool IsUnicode2(string value)
        {
            return IsRange(RangeUnicode2, value);
        }

        [Serializable]
        internal class HexRange
        {
            public int Min { get; set; }

            public int Max { get; set; }
        }
    }

}

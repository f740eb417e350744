/*
 * Turns loosely written strings into the SDK's enum values and into panel pixel sizes. Every
 * method trims its input and all but GetTextSize upper-case it, so case and surrounding spaces
 * don't matter. A null argument throws NullReferenceException from Trim before any matching. The
 * methods share no state and can be called in any order. Only GetPattern rejects unknown input by
 * throwing SDKException; the rest return a fixed fallback, so a misspelt name yields a
 * valid-looking value instead of an error. GetESLType and GetESLSize read the same prefix codes,
 * one giving the model and the other its width and height.
 */
using telleLix.SDK.Core.Enum;
using System.Drawing;

namespace telleLix.SDK.Core
{
    /// <summary>
    /// Enum Helper Collection in sdk
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// Get pattern from string name
        /// </summary>
        /// <param name="patternName">Name of the pattern</param>
        /// <returns>The instance of the Enum.Pattern</returns>
        public static Pattern GetPattern(string patternName)
        {
            // Short and long forms are both accepted after normalising, so "ud", " UpdateDisplay "
            // and "UPDATEDISPLAY" all give UpdateDisplay; the untouched patternName is what goes
            // into the error message.
            switch (patternName.Trim().ToUpper())
            {
                case "C":
                case "CLEAN":
                    return Pattern.Clean;
                case "D":
                case "DISPLAY":
                    return Pattern.Display;
                case "DI":
                case "DISPLAYINFOR":
                    return Pattern.DisplayInfor;
                case "U":
                case "UPDATE":
                    return Pattern.Update;
                case "UD":
                case "UPDATEDISPLAY":
                    return Pattern.UpdateDisplay;
                // Matching is exact, so "UDP" is separate from "UD", and a partial form such as
                // "UDPART" matches nothing and throws.
                case "UDP":
                case "UPDATEDISPLAYPART":
                    return Pattern.UpdateDisplayPart;
                // Unlike every other lookup here, an unmatched pattern is an error, so callers
                // must expect SDKException with Result.InvalidPattern, for example for "UDPX" or
                // an empty string.
                default:
                    throw new SDKException(Result.InvalidPattern, "Invalid Pattern:" + patternName);
            }
        }
        /// <summary>
        /// The the instance of the Enum.PageIndex
        /// </summary>
        /// <param name="pageIndex">Name of the page index</param>
        /// <returns>The instance of Enum.PageIndex</returns>
        public static PageIndex GetPageIndex(string pageIndex)
        {
            // Accepts the bare digit or the P-prefixed name, so "2" and " p2 " both give P2.
            switch (pageIndex.Trim().ToUpper())
            {
                case "0":
                case "P0":
                    return PageIndex.P0;
                case "1":
                case "P1":
                    return PageIndex.P1;
                case "2":
                case "P2":
                    return PageIndex.P2;
                case "3":
                case "P3":
                    return PageIndex.P3;
                // Anything else, such as "4" or "P4", quietly becomes P0, the same value a valid
                // first page gives.
                default:
                    return PageIndex.P0;
            }
        }
        /// <summary>
        /// Get the field type.
        /// </summary>
        /// <param name="field">Name of the field.</param>
        /// <returns>The instance of the Enum.FieldType</returns>
        public static FieldType GetFieldType(string field)
        {
            // Only full names match here; there are no short aliases as in GetPattern.
            switch (field.Trim().ToUpper())
            {
                case "BARCODE":
                    return FieldType.Barcode;
                    
                case "LINE":
                    return FieldType.Line;
                    
                case "NONE":
                    return FieldType.None;
                    
                case "PRICE":
                    return FieldType.Price;
                    
                case "QRCODE":
                    return FieldType.Qrcode;
                    
                case "TEXT":
                    return FieldType.Text;
                    
                case "IMAGE":
                    return FieldType.Image;
                    
                // "EXIMAGE" is its own field type, not an alias of "IMAGE".
                case "EXIMAGE":
                    return FieldType.ExImage;
                    
                case "RECTANGLE":
                    return FieldType.Rectangle;
                    
                // An unknown field name can't be told apart from "NONE", so a typo such as "TEXTT"
                // makes the field come back as FieldType.None.
                default:
                    return FieldType.None;
            }
        }
        /// <summary>
        /// Get font color
        /// </summary>
        public static FontColor GetColor(string color)
        {
            // The check is on the trimmed, upper-cased text, so " red " and "Red" give Red, while
            // every other value, including an empty string, falls back to Black.
            if (color.Trim().ToUpper() == "RED")
            {
                return FontColor.Red;
            }
            else
                return FontColor.Black;
        }
        /// <summary>
        /// Convert by the prefix string.
        /// </summary>
        /// <param name="prefix">Value of the prefix.</param>
        /// <returns>The instance of the Enum.ESLType</returns>
        public static ESLType GetESLType(string prefix)
        {
            // Prefix codes are two characters, and upper-casing lets "0a" match "0A". Codes with
            // no case, such as "0C", "13", "16", "18" and "1C" to "1E", fall to the default.
            switch (prefix.Trim().ToUpper())
            {
                case "00":
                    return ESLType.ESL154R;
                    
                case "01":
                    return ESLType.ESL213R;
                    
                case "02":
                    return ESLType.ESL213;
                    
                case "03":
                    return ESLType.ESL213Y;
                    
                case "04":
                    return ESLType.ESL290R;
                    
                case "05":
                    return ESLType.ESL290;
                    
                case "06":
                    return ESLType.ESL290Y;
                    
                case "07":
                    return ESLType.ESL420R;
                    
                case "08":
                    return ESLType.ESL420Y;
                    
                case "09":
                    return ESLType.ESL750R;
                    
                case "0A":
                    return ESLType.ESL750;
                    
                case "0B":
                    return ESLType.SEG680; //SEG680
                    
                case "0D":
                    return ESLType.ESL1250R;
                    
                case "0E":
                    return ESLType.ESL420;
                    
                case "0F":
                    return ESLType.ESL266R;
                    
                case "10":
                    return ESLType.ESL580R;
                case "11":
                    return ESLType.ESL213RH;
                    
                case "12":
                    return ESLType.ESL154RH;
                    
                case "14":
                    return ESLType.ESL154;
                    
                case "15":
                    return ESLType.ESL750Y;
                    
                case "17":
                    return ESLType.ESL213N;
                    
                case "19":
                    return ESLType.ESL437R;
                    
                case "1A":
                    return ESLType.ESL1160R;
                    
                case "1B":
                    return ESLType.ESL750RP;
                    
                case "1F":
                    return ESLType.ESL750RM;
                    
                case "20":
                    return ESLType.TFT1010A;
                    
                case "21":
                    return ESLType.TFT1010B;
                    
                case "22":
                    return ESLType.TFT700;
                    
                case "23":
                    return ESLType.ESL213HL;
                    
                case "24":
                    return ESLType.ESL213H;
                    
                case "25":
                    return ESLType.ESL420RW;
                    
                case "26":
                    return ESLType.ESL430R;
                    
                case "27":
                    return ESLType.SEG773;
                    
                case "28":
                    return ESLType.ESL750RH;
                    
                case "29":
                    return ESLType.ESL750RM2;
                    
                case "2A":
                    return ESLType.ESL290RL;
                    
                // "FF" is the only code outside the 00 to 2A run; it maps to SEG680Old, while "0B"
                // maps to SEG680.
                case "FF":
                    return ESLType.SEG680Old; //SEG680
                    
                // The fallback is ESL290, the model "05" also gives; GetESLSize falls back to 152
                // by 152, not the 296 by 128 of "05", so an unknown prefix gets the two defaults
                // independently.
                default:
                    return ESLType.ESL290;
            }
        }
        /// <summary>
        /// Get the size of the ESL.
        /// </summary>
        /// <param name="prefix">Value of the prefix.</param>
        /// <returns>Size(W*H)</returns>
        public static System.Drawing.Size GetESLSize(string prefix)
        {
            // This table must be kept in step with GetESLType. Some codes listed here, such as 0C
            // and 18, have no model there, and the TFT models 20 to 22 have no size here, so they
            // fall to the default.
            switch (prefix.Trim().ToUpper())
            {
                // Width comes first, then height, so "01" gives a panel 212 wide and 104 high;
                // codes sharing a size are grouped as fall-through cases.
                case "00":
                case "14":
                    return new Size() { Width = 152, Height = 152 };
                case "01":
                case "02":
                case "03":
                    return new Size() { Width = 212, Height = 104 };
                // Several models share one panel here, e.g. "04" and "05" are different models in
                // GetESLType but both get 296 by 128.
                case "04":
                case "05":
                case "0C":
                case "06":
                case "18":
                case "2A":
                    return new Size() { Width = 296, Height = 128 };
                case "07":
                case "0E":
                case "08":
                case "25":
                    return new Size() { Width = 400, Height = 300 };
                case "09":
                case "15":
                case "17":
                case "1B":
                case "0A":
                    return new Size() { Width = 640, Height = 384 };
                // The segment labels return a zero size, so anything that allocates a bitmap from
                // this result must handle an empty width and height.
                case "0B":
                case "27":
                case "FF":
                    return new Size() { Width = 0, Height = 0 };
                // "0D" is the largest panel listed, 1304 by 984.
                case "0D":
                    return new Size() { Width = 1304, Height = 984 };
                case "0F":
                    return new Size() { Width = 296, Height = 152 };
                case "10":
                    return new Size() { Width = 648, Height = 480 };
                case "11":
                case "23":
                case "24":
                    return new Size() { Width = 250, Height = 122 };
                case "12":
                    return new Size() { Width = 200, Height = 200 };
                case "19":
                    return new Size() { Width = 480, Height = 176 };
                case "1A":
                    return new Size() { Width = 960, Height = 640 };
                case "1F":
                case "28":
                case "29":
                    return new Size() { Width = 800, Height = 480 };
                case "26":
                    return new Size() { Width = 522, Height = 152 };
                // Any unmatched code gets the same 152 by 152 as "00" and "14", so a caller can't
                // tell an unknown prefix from a 152 panel by size alone.
                default:
                    return new Size() { Width = 152, Height = 152 };
            }
        }
        /// <summary>
        /// The instance of the Enum.TextSize
        /// </summary>
        /// <param name="data">Text font size</param>
        /// <returns>The ID of the text font.</returns>
        public static TextSize GetTextSize(string data)
        {
            // Only whitespace is trimmed and case is left alone, since the keys are plain digits;
            // " 24 " gives u24px, but "24px" falls to u12px.
            switch (data.Trim())
            {
                case "12":
                    return TextSize.u12px;
                    
                case "16":
                    return TextSize.u16px;
                    
                case "24":
                    return TextSize.u24px;
                    
                case "32":
                    return TextSize.u32px;
                    
                case "48":
                    return TextSize.u48px;
                    
                case "64":
                    return TextSize.u64px;
                    
                case "7":
                    return TextSize.u7px;
                    
                // The fallback is the same value "12" gives, so an unreadable size can't be told
                // apart from a real 12.
                default:
                    return TextSize.u12px;
            }
        }
        /// <summary>
        /// The instance of the Enum.PriceSize
        /// </summary>
        /// <param name="data">Price font size</param>
        /// <returns>The ID of the price font.</returns>
        public static PriceSize GetPriceSize(string data)
        {
            // Trim('P') strips P characters from both ends after upper-casing, so "p24_12px", "
            // P24_12PX " and "24_12px" all become "24_12PX"; the trailing X keeps the P of "PX"
            // from being stripped.
            switch (data.Trim().ToUpper().Trim('P'))
            {
                // Each key is the enum member's name without its leading p, upper-cased, e.g.
                // "40_15PX" for p40_15px.
                case "24_12PX":
                    return PriceSize.p24_12px;
                    
                case "28_14PX":
                    return PriceSize.p28_14px;
                    
                case "32_16PX":
                    return PriceSize.p32_16px;
                    
                case "36_18PX":
                    return PriceSize.p36_18px;
                    
                case "40_20PX":
                    return PriceSize.p40_20px;
                    
                case "48_24PX":
                    return PriceSize.p48_24px;
                    
                case "56_28PX":
                    return PriceSize.p56_28px;
                    
                case "64_32PX":
                    return PriceSize.p64_32px;
                    
                case "24_9PX":
                    return PriceSize.p24_9px;
                    
                case "32_12PX":
                    return PriceSize.p32_12px;
                    
                case "40_15PX":
                    return PriceSize.p40_15px;
                    
                case "48_18PX":
                    return PriceSize.p48_18px;
                    
                case "56_21PX":
                    return PriceSize.p56_21px;
                    
                case "64_24PX":
                    return PriceSize.p64_24px;
                    
                case "80_30PX":
                    return PriceSize.p80_30px;
                    
                case "96_36PX":
                    return PriceSize.p96_36px;
                    
                case "112_42PX":
                    return PriceSize.p112_42px;
                    
                case "128_48PX":
                    return PriceSize.p128_48px;
                    
                case "144_48PX":
                    return PriceSize.p144_48px;
                    
                case "160_48PX":
                    return PriceSize.p160_48px;
                    
                case "192_48PX":
                    return PriceSize.p192_48px;
                    
                // Unknown sizes, including a pair written in the other order such as "12_24PX",
                // give p24_12px.
                default:
                    return PriceSize.p24_12px;
            }
        }
        /// <summary>
        /// The instance of the Enum.BarcodeType
        /// </summary>
        /// <param name="data">Barcode type</param>
        /// <returns>The ID of the Barcode.</returns>
        public static BarcodeType GetBarcodeType(string data)
        {
            // Upper-casing before trimming gives the same result as the other methods' order. Each
            // base symbology has a plain, a D and an EXT form, so "ean13d" gives EAN13D, while
            // names like "UPC" or "EAN-13" fall to Code128.
            switch (data.ToUpper().Trim())
            {
                case "CODE128":
                    return BarcodeType.Code128;
                    
                case "CODE128D":
                    return BarcodeType.Code128D;
                    
                case "CODE128EXT":
                    return BarcodeType.Code128Ext;
                    
                case "CODE39":
                    return BarcodeType.Code39;
                    
                case "CODE39D":
                    return BarcodeType.Code39D;
                    
                case "CODE39EXT":
                    return BarcodeType.Code39Ext;
                    
                case "EAN13":
                    return BarcodeType.EAN13;
                    
                case "EAN13D":
                    return BarcodeType.EAN13D;
                    
                case "EAN13EXT":
                    return BarcodeType.EAN13Ext;
                    
                case "EAN8":
                    return BarcodeType.EAN8;
                    
                case "EAN8D":
                    return BarcodeType.EAN8D;
                    
                case "EAN8EXT":
                    return BarcodeType.EAN8Ext;
                    
                default:
                    return BarcodeType.Code128;
            }
        }
        /// <summary>
        /// The instance of Enum.LineType
        /// </summary>
        /// <param name="data">Line Type</param>
        /// <returns>Returns the instance of the Enum.LineType</returns>
        public static LineType GetLineType(string data)
        {
            // Only "HLINE" and "VLINE" are recognised; any other text returns Hline, the same as
            // "HLINE".
            switch (data.Trim().ToUpper())
            {
                case "HLINE":
                    return LineType.Hline;

                case "VLINE":
                    return LineType.Vline;

                default:
                    return LineType.Hline;
            }
        }
        /// <summary>
        /// The instance of Enum.QrcodeType
        /// </summary>
        /// <param name="data">Qrcode Type</param>
        /// <returns>Returns the instance of the Enum.QrcodeType</returns>
        public static QrcodeType GetQrcodeType(string data)
        {
            // "QRCODEX2" is the only way to get QrcodeX2; anything else, e.g. "QR", returns
            // Qrcode.
            switch (data.Trim().ToUpper())
            {
                case "QRCODE":
                    return QrcodeType.Qrcode;

                case "QRCODEX2":
                    return QrcodeType.QrcodeX2;

                default:
                    return QrcodeType.Qrcode;
            }
        }
        /// <summary>
        /// The instance of Enum.ImageType
        /// </summary>
        /// <param name="data">Image Type</param>
        /// <returns>Returns the instance of the Enum.ImageType</returns>
        public static ImageType GetImageType(string data)
        {
            // "IMAGEPART" and "IMAGEX2" must be spelt out in full; other values, such as "PART",
            // give Image.
            switch (data.Trim().ToUpper())
            {
                case "IMAGE":
                    return ImageType.Image;
                case "IMAGEPART":
                    return ImageType.ImagePart;
                case "IMAGEX2":
                    return ImageType.ImageX2;
                default:
                    return ImageType.Image;
            }
        }
    }
}

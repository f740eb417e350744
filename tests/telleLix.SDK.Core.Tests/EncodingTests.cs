/*
 * Pins the exact hex text that GetData writes for each field type, so any change to the encoding
 * fails a string match. Frame wraps one tag in a request for shop 0001 and station 01 and asserts
 * OK. Fields that do not fit make GetData throw SDKException, and the tests read its ResultCode.
 * The bitmaps are built in code: either two solid rows or a grey ramp for the dithering tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using telleLix.SDK.Core.Entity;
using telleLix.SDK.Core.Enum;
using Xunit;

namespace telleLix.SDK.Core.Tests
{
    /// <summary>
    /// Server.GetData's frames, worked out by hand from the format that PB.PD and TagEntity.Prepare write.
    /// Coordinates default to Top 1, Left 1, written "010001".
    /// </summary>
    public class EncodingTests
    {
        internal static string Frame(string tagId, params DataEntity[] fields)
        {
            var (result, frame) = Server.Instance.GetData("0001", "01", new List<TagEntity> { new TagEntity { TagID = tagId, DataList = new List<DataEntity>(fields) } });
            Assert.Equal(Result.OK, result);
            return frame;
        }

        [Fact]
        public void TextFieldAndLedMakeTheWholeFrame()
        {
            var tag = new TagEntity { TagID = "02000001", Token = 5, R = true, DataList = { new TextEntity("16") { Data = "AB", Left = 2 } } };

            var (result, frame) = Server.Instance.GetData("0001", "01", new List<TagEntity> { tag });

            // text: 09, coordinate 010002, size 16 = 0003, "AB"; LED: 07, R = 04, token 0005,
            // 00ED, times 0000; tag: length 0x2C, ID, pattern 0x33; frame: first ID, span,
            // flags 1110.
            Assert.Equal(Result.OK, result);
            // Each length counts what follows it. 0x3E is the 62 characters after the 7-character
            // header. The tag's 0x2C is the 44 characters after its own four digits. The text
            // field's 09 is 3 bytes of coordinate, 2 of size and 4 for two characters. Only the
            // last six characters of the eight-character tag ID appear in the frame.
            Assert.Equal("@00003E" + "000001" + "0000" + "1110" + "002C" + "000001" + "33" + "09010002000300410042" + "0704000500ED0000", frame);

            // The euro sign is sent as 00A4; 4E20 AC00 only looks like 20AC across two characters.
            Assert.Contains("0B010001000300A44E20AC00", Frame("000001", new TextEntity("16") { Data = "\u20AC\u4E20\uAC00" }));
            // 125 characters are 255 bytes after the length byte; one more does not fit in it.
            Assert.Contains("FF010001", Frame("000001", new TextEntity("16") { Data = new string('a', 125) }));
            // 126 characters would need 257 bytes, so GetData throws instead of returning a code.
            Assert.Equal(Result.InvalidLength, Assert.Throws<SDKException>(() => Frame("000001", new TextEntity("16") { Data = new string('a', 126) })).ResultCode);
        }

        [Fact]
        public void LedFlashingForeverUsesTheDoubledLights()
        {
            string frame = Server.Instance.GetData("", "01", new List<TagEntity> { new TagEntity { TagID = "000001", Token = 1, R = true, Times = -1 } }).Item2;

            // Times -1 is written as 7FFE, and R alone gives lights 44 rather than the 04 written
            // for a counted flash.
            Assert.EndsWith("0744000100ED7FFE", frame);
        }

        [Fact]
        public void PriceFieldSwapsDollarAndYuanFromSize40()
        {
            // 0B is 3 + 2 + 6 bytes for "1.5". Size code 0022 keeps the characters as they are,
            // while size code 0028 (40) writes '$' as 00A5.
            Assert.Contains("0B0100010022" + "0031002E0035", Frame("000001", new PriceEntity("p32_16px") { Data = "1.5" }));
            Assert.Contains("09010001" + "0028" + "00A50031", Frame("000001", new PriceEntity("p24_9px") { Data = "$1" }));

            // A comma is not accepted as the decimal mark.
            var ex = Assert.Throws<SDKException>(() => Frame("000001", new PriceEntity("p32_16px") { Data = "1,5" }));
            Assert.Equal(Result.InvalidData, ex.ResultCode);
        }

        [Fact]
        public void BarcodeFieldCarriesItsCheckValue()
        {
            // "12": 104 + 17*1 + 18*2 = 157, 157 % 103 = 54, plus 32 = 0x56.
            Assert.Contains("0F0100010042" + "0088003100320056008A", Frame("000001", new BarcodeEntity("Code128") { Data = "12" }));
        }

        [Fact]
        public void ExtBarcodeTakesItsHeightFromDataExtOrHeight()
        {
            // The extended code adds a two-byte height, which makes 0x11 = 17 bytes. Height 40 is
            // written as 0028, but a DataExt of 20 takes its place as 0014.
            Assert.Contains("110100010051" + "0028" + "0088003100320056008A", Frame("000001", new BarcodeEntity("EAN13Ext") { Data = "12", Height = 40 }));
            Assert.Contains("110100010051" + "0014", Frame("000001", new BarcodeEntity("EAN13Ext") { Data = "12", Height = 40, DataExt = 20 }));

            var ex = Assert.Throws<SDKException>(() => Frame("000001", new BarcodeEntity("EAN13Ext") { Data = "12", Height = 90 }));
            Assert.Equal(Result.InvalidBarcodeSize, ex.ResultCode);
        }

        [Fact]
        public void LineAndRectangleFields()
        {
            // Data 300 is written as 012C. The inverted vertical line puts AA before its code 63,
            // and the red rectangle puts 55 before its code 64, followed by height 0120 and width
            // 0030.
            Assert.Contains("07010001" + "0062" + "012C", Frame("000001", new LineEntity("Hline") { Data = 300 }));
            Assert.Contains("07010001" + "AA63" + "012C", Frame("000001", new LineEntity("Vline") { Data = 300, InvertColor = true }));
            Assert.Contains("0B010001" + "5564" + "01200030" + "2030", Frame("000001", new RectangleEntity { Height = 0x120, Width = 0x30, Color = FontColor.Red }));
        }

        [Fact]
        public void TftFieldSendsItsFourRecords()
        {
            string frame = Frame("20000001", new TFTEntity("a", "b", "c", "d"));

            // The constructor's third argument goes to HTTP and its fourth to COM, and COM is
            // written before HTTP. The record length 13 (19 bytes) is 5 header bytes plus the
            // seven two-byte characters of "SSID=a;".
            Assert.Contains("13000000E001" + "0053005300490044003D0061003B" // SSID=a;
                + "11000000E002" + "005000570044003D0062003B" // PWD=b;
                + "11000000E003" + "0043004F004D003D0064003B" // COM=d;
                + "13000000E004" + "0048005400540050003D0063003B", frame); // HTTP=c;
            // "HTTP=" and ';' leave 119 characters of URL.
            Assert.Contains("FF000000E004", Frame("20000001", new TFTEntity("a", "b", new string('v', 119), "c")));
            // A 120-character URL makes 126 characters, or 257 bytes, which is one byte too many.
            Assert.Equal(Result.InvalidLength, Assert.Throws<SDKException>(() => Frame("20000001", new TFTEntity("a", "b", new string('v', 120), "c"))).ResultCode);
        }

        [Fact]
        public void Seg680FieldOnNewAndOldLabels()
        {
            // Each price is written with two decimals and no point, right-aligned in five
            // characters; the number is left-aligned in six.
            var big = "0F020002F002" + "00200031003200350030"; // " 1250"
            var small = "0F010001F001" + "00200020003300350030"; // "  350"
            var number = "11030003F003" + "003200200020002000200020"; // "2     "

            // D1, D2 and 促销: bits 30, 28 and 24.
            Assert.Contains(big + small + number + "0A040004F005" + "51000000" + "00",
                Frame("0B000001", new SEG680Entity { BigPrice = "12.5", SmallPrice = "3.5", Number = "2", 促销 = true }));
            // FF labels write the flags as an F004 field of 09 bytes with 0700 after the bits,
            // whereas 0B labels use an F005 field of 0A bytes ending in 00.
            Assert.Contains(big + small + number + "09040004F004" + "51000000" + "0700",
                Frame("FF000001", new SEG680Entity { BigPrice = "12.5", SmallPrice = "3.5", Number = "2", 促销 = true }));
        }

        /// <summary>
        /// Builds a 16 by 2 bitmap with the top row in one colour and the bottom row in the other.
        /// </summary>
        internal static Bitmap TwoRows(Color top, Color bottom)
        {
            var bitmap = new Bitmap(16, 2);
            for (int x = 0; x < 16; x++)
            {
                bitmap.SetPixel(x, 0, top);
                bitmap.SetPixel(x, 1, bottom);
            }
            return bitmap;
        }

        /// <summary>
        /// Both planes share the region header 0001 0001 0002 0010. On the red plane, the two row
        /// words gain the high byte 80, becoming 8001 and 8002.
        /// </summary>
        [Fact]
        public void ImageFieldEncodesBlackAndRedPlanes()
        {
            // 32 black pixels: one run, 41 20; region rows 1 to 2, columns 1 to 16.
            Assert.EndsWith("FC" + "0001000100020010" + "00000002" + "4120", Frame("05000001", new ImageEntity { Data = TwoRows(Color.Black, Color.Black) }));

            // A red row on a red tag: black plane 32 white (01 20), red plane 16 red then 16 white (50 10).
            Assert.EndsWith("FC" + "0001000100020010" + "00000002" + "0120" + "FC" + "8001000180020010" + "00000002" + "5010",
                Frame("04000001", new ImageEntity { Data = TwoRows(Color.Red, Color.White) }));
        }

        [Fact]
        public void QrcodeFieldPlainOrDoubled()
        {
            // Version 1 is 21 modules: 21 by 21, width rounded up to 24; doubled 42 by 42, width 48.
            Assert.Contains("FC" + "0001000100150018", Frame("05000001", new QrcodeEntity("Qrcode", "05") { Data = "A", Size = 21 }));
            Assert.Contains("FC" + "00010001002A0030", Frame("05000001", new QrcodeEntity("QrcodeX2", "05") { Data = "A", Size = 21 }));
        }

        /// <summary>
        /// Builds a 64 by 8 bitmap whose grey level rises by 4 per column, from 0 to 252, so each
        /// dithering method has mid-tones to work on.
        /// </summary>
        private static Bitmap Gradient()
        {
            var bitmap = new Bitmap(64, 8);
            for (int x = 0; x < 64; x++)
                for (int y = 0; y < 8; y++)
                    bitmap.SetPixel(x, y, Color.FromArgb(x * 4, x * 4, x * 4));
            return bitmap;
        }

        [Fact]
        public void ExImageDithersTheBitmap()
        {
            string plain = Frame("05000001", new ImageEntity { Data = Gradient() });
            string floyd = Frame("05000001", new ExImageEntity { ExImageType = ExImageType.FloydSteinbergDithering, Data = Gradient() });
            string atkinson = Frame("05000001", new ExImageEntity { ExImageType = ExImageType.AtkinsonDithering, Data = Gradient() });
            string random = Frame("05000001", new ExImageEntity { ExImageType = ExImageType.RandomDithering, Data = Gradient() });

            // Random's threshold varies from draw to draw, so only its difference from the plain
            // frame is checked.
            Assert.NotEqual(plain, floyd);
            Assert.NotEqual(floyd, atkinson);
            Assert.NotEqual(plain, random);

            // Dispose releases the bitmap that was set.
            var bitmap = Gradient();
            new ExImageEntity { ExImageType = ExImageType.FloydSteinbergDithering, Data = bitmap }.Dispose();
            // Reading Width on a disposed Bitmap throws ArgumentException.
            Assert.Throws<ArgumentException>(() => bitmap.Width);
        }

        [Fact]
        public void ExImageKeepsRedOnlyWithColorRed()
        {
            // The top row is pure red. Only with Color set to Red does it reach the red plane;
            // otherwise no red-plane header is written at all.
            string red = Frame("04000001", new ExImageEntity { Color = FontColor.Red, Data = TwoRows(Color.Red, Color.White) });
            string black = Frame("04000001", new ExImageEntity { Data = TwoRows(Color.Red, Color.White) });

            Assert.EndsWith("FC" + "8001000180020010" + "00000002" + "5010", red);
            Assert.DoesNotContain("8001000180020010", black);
        }
    }
}

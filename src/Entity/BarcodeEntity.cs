/*
 * Builds the hex command string that SetPData stores in PData for one barcode field.
 * BarcodeTypeValue combines the chosen BarcodeType with the inherited ColorValue into a four-digit
 * type code. The Ext types also put a checked height in front, and the data follows between fixed
 * markers with a computed check value. The whole string is prefixed by a length byte and the
 * Coordinate.
 */
using System;
using System.Text;
using telleLix.SDK.Core.Data;
using telleLix.SDK.Core.Dithering;
using telleLix.SDK.Core.Enum;

namespace telleLix.SDK.Core.Entity
{
    [Serializable]
    public class BarcodeEntity : DataEntity
    {
        /// <summary>
        /// Holds the string form of whatever was assigned to Data; Data must be set before it is
        /// read or before SetPData runs.
        /// </summary>
        private string _data;
        public int Height { get; set; } = 16;
        internal override FieldType Field => FieldType.Barcode;
        internal override bool IsText => true;

        public BarcodeEntity() {} 
        /// <summary>
        /// The name is resolved through EnumHelper.GetBarcodeType; with the parameterless
        /// constructor, BarcodeType keeps the enum's default value.
        /// </summary>
        public BarcodeEntity(string barcodeType) => BarcodeType = EnumHelper.GetBarcodeType(barcodeType);

        public BarcodeType BarcodeType { get; set; }
        public override object Data
        {
            get
            {
                return _data.ToString();
            }
            set
            {
                _data = value.ToString();
            }
        }

        /// <summary>
        /// Types not listed fall back to the Code128 code. ColorValue fills the high byte, so
        /// Code128 in black gives 0x42 (written "0042" by SetPData), while red inverted gives
        /// 0xAA00 + 0x42 = 0xAA42.
        /// </summary>
        private int BarcodeTypeValue
        {
            get
            {
                int val = 0;
                switch (BarcodeType)
                {
                    case BarcodeType.EAN8:
                        val = 0x40;
                        break;
                    case BarcodeType.EAN13:
                        val = 0x41;
                        break;
                    case BarcodeType.Code128:
                        val = 0x42;
                        break;
                    case BarcodeType.Code39:
                        val = 0x43;
                        break;
                    case BarcodeType.EAN8D:
                        val = 0x48;
                        break;
                    case BarcodeType.EAN13D:
                        val = 0x49;
                        break;
                    case BarcodeType.Code128D:
                        val = 0x4A;
                        break;
                    case BarcodeType.Code39D:
                        val = 0x4B;
                        break;
                    case BarcodeType.EAN8Ext:
                        val = 0x50;
                        break;
                    case BarcodeType.EAN13Ext:
                        val = 0x51;
                        break;
                    case BarcodeType.Code128Ext:
                        val = 0x52;
                        break;
                    case BarcodeType.Code39Ext:
                        val = 0x53;
                        break;
                    default:
                        val = 0x42;
                        break;
                }

                return this.ColorValue + val;
            }
        }

        internal override void SetPData(ESLType type, Pattern pattern)
        {
            StringBuilder builder = new StringBuilder();

            // Only the four Ext types carry a height, written as four hex digits ahead of the data
            // markers. A value that does not parse as uint, such as -5, gets the same
            // InvalidBarcodeSize error as one outside 16–88.
            if (BarcodeType == BarcodeType.Code128Ext || BarcodeType == BarcodeType.Code39Ext ||
                BarcodeType == BarcodeType.EAN8Ext || BarcodeType == BarcodeType.EAN13Ext)
            {
                // With no DataExt, the height is Height, 16 unless it was set.
                bool valid = uint.TryParse(Convert.ToString(DataExt ?? Height), out uint barcodeHeight);
                if (!valid)
                {
                    throw new SDKException(Result.InvalidBarcodeSize, "INVALID_BARCODE_SIZE: Barcode size must between 16~88");
                }
                if (barcodeHeight < 16 || barcodeHeight > 88)
                {
                    throw new SDKException(Result.InvalidBarcodeSize, "INVALID_BARCODE_SIZE: Barcode size must between 16~88");
                }

                builder.AppendFormat("{0:X4}", barcodeHeight);
            }

            //Data start at P[12] Position
            builder.AppendFormat("0088{0}{1}008A",
                Code.ToUnicode1(Convert.ToString(Data)),
                GetCode128CheckDigit(Convert.ToString(Data)));

            string hexTagData = builder.ToString();
            // The prefix counts bytes: hexTagData plus the 6 Coordinate and 4 type characters,
            // halved. For 20 characters of tag data, (20 + 10) / 2 = 15, written "0F".
            this.PData = $"{(hexTagData.Length + 10) / 2:X2}{Coordinate}{this.BarcodeTypeValue:X4}{hexTagData}";
        }

        /// <summary>
        /// Weighted sum starting at 104, as in Code 128. Characters from space upward add (c - 32)
        /// times their 1-based position, and control characters add (c + 64) times it; the sum is
        /// then taken mod 103, plus 32, as four hex digits. For "AB": 104 + 33·1 + 34·2 = 205, 205
        /// % 103 = 102, plus 32 gives 134, so "0086".
        /// </summary>
        private static string GetCode128CheckDigit(string inputData)
        {
            int integer = 104;
            for (int i = 0; i < inputData.Length; i++)
            {
                if (!(inputData[i] < ' '))
                {
                    integer += (inputData[i] - ' ') * (i + 1);
                }
                else
                {
                    integer += (inputData[i] + '@') * (i + 1);
                }
            }

            integer %= 103;

            var str = (integer + 32).ToString("X4");

            return str;
        }
    }
}

/*
 * Checks a price string and encodes it as a hex command made of a length byte, the coordinate, the
 * colour plus price-size code and the text from Code.ToUnicode1. An empty price gives an empty
 * PData. A price with any character other than digits, '.', '$', '¥' or '€' throws SDKException.
 */
using System;
using System.Text.RegularExpressions;
using telleLix.SDK.Core.Data;
using telleLix.SDK.Core.Enum;

namespace telleLix.SDK.Core.Entity
{
    /// <summary>
    /// 价格实体
    /// </summary>
    [Serializable]
    public sealed class PriceEntity : DataEntity
    {
        #region Properties

        /// <summary>
        /// 价格验正规则
        /// </summary>
        private static Regex REG_PRICE { get => new Regex(@"^[\$¥€\.\d]+$"); }

        #endregion Properties

        public PriceEntity()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public PriceEntity(string priceSize)
        {
            PriceSize = EnumHelper.GetPriceSize(priceSize);
        }

        /// <summary>
        /// 数据项类型
        /// </summary>
        internal override FieldType Field => FieldType.Price;

        /// <summary>
        /// 是文本格式?
        /// </summary>
        internal override bool IsText => true;

        /// <summary>
        /// 价格大小
        /// </summary>
        public PriceSize PriceSize { set; get; }

        private string _data;

        /// <summary>
        /// 数据
        /// </summary>
        public override Object Data { get => _data.ToString(); set => _data = value.ToString(); }

        /// <summary>
        /// 设置PData
        /// </summary>
        /// <param name="type"></param>
        /// <param name="pattern"></param>
        internal override void SetPData(ESLType type, Pattern pattern)
        {
            if (this.Data.ToString().Length == 0)
            {
                PData = "";
            }
            else
            {
                if (!REG_PRICE.IsMatch(this.Data.ToString()))
                {
                    throw new SDKException(Result.InvalidData, "Invalid price data:" + this.Data?.ToString());
                }

                //修改文件 '¥','$'对调
                string dataStr;
                // For size codes of 40 and up, '$' and '¥' trade places; for example, "$1.5"
                // becomes "¥1.5". Routing the swap through X and Y works because the pattern check
                // above lets neither letter through.
                if ((int)PriceSize >= 40)
                {
                    dataStr = this.Data.ToString().Replace('$', 'X').Replace('¥', 'Y').Replace('X', '¥').Replace('Y', '$');
                }
                else
                {
                    dataStr = this.Data.ToString();
                }

                // The first byte of the command is (hex length + 10) / 2 written as two hex
                // digits; for example, 16 characters give 13, or 0D. The style field is ColorValue
                // + PriceSize written as four hex digits.
                string unidata = Code.ToUnicode1(dataStr);

                //整条指令长度 价格属性 标签颜色+价格样式+价格数据
                PData = string.Format("{0:X2}{1}{2:X4}{3}", (unidata.Length + 10) / 2, Coordinate, ColorValue + (int)PriceSize, unidata);
            }
        }
    }
}

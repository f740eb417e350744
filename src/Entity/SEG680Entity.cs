/*
 * Builds the command for a segment display from three text fields (big price, small price and
 * quantity) and a 32-bit mask of indicator flags. SetPData first forces AutoBigger off for
 * SEG680Old, before Proc and the D0 check read it, and then pads each field to a fixed width with
 * Proc or Num. D0, D1 and D2 are worked out from the prices and stay on the object between calls.
 * SEG680 and SEG773 get a longer control block that also carries the D0 byte.
 */
using System;
using telleLix.SDK.Core.Data;
using telleLix.SDK.Core.Enum;

namespace telleLix.SDK.Core.Entity
{
    /// <summary>
    /// SEG680标签区域
    /// </summary>
    [Serializable]
    public class SEG680Entity : DataEntity
    {
        /// <summary>
        /// 数据
        /// </summary>
        private string _data;

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public SEG680Entity()
        {
        }

        /// <summary>
        /// 标签类型
        /// </summary>
        internal override FieldType Field => FieldType.Segment;

        /// <summary>
        /// 是文本格式？
        /// </summary>
        internal override bool IsText => true;

        /// <summary>
        /// 大
        /// </summary>
        public string BigPrice { set; get; } = string.Empty;

        /// <summary>
        /// 小
        /// </summary>
        public string SmallPrice { set; get; } = string.Empty;

        /// <summary>
        /// 数量
        /// </summary>
        public string Number { set; get; } = string.Empty;

        /// <summary>
        /// 是否显示大价格
        /// </summary>
        public bool BigPriceVisible { set; get; } = true;

        /// <summary>
        /// 是否显示小价格
        /// </summary>
        public bool SmallPriceVisible { set; get; } = true;

        /// <summary>
        /// 是否显示数量
        /// </summary>
        public bool NumberVisible { set; get; } = true;

        /// <summary>
        /// 自动大号
        /// </summary>
        public bool AutoBigger { set; get; } = false;

        /// <summary>
        /// 显示D0
        /// </summary>
        internal bool D0 { get; private set; } = false;

        /// <summary>
        /// 显示D1
        /// </summary>
        internal bool D1 { get; private set; } = false;

        /// <summary>
        /// 显示D2
        /// </summary>
        internal bool D2 { get; private set; } = false;

        /// <summary>
        /// 序号
        /// </summary>
        public bool SN { set; get; }

        /// <summary>
        /// 促销
        /// </summary>
        public bool 促销 { set; get; }

        /// <summary>
        /// 三角
        /// </summary>
        public bool 三角 { set; get; }

        /// <summary>
        /// 原价
        /// </summary>
        public bool 原价 { set; get; }

        /// <summary>
        /// RMB
        /// </summary>
        public bool RMB { set; get; }

        /// <summary>
        /// Kg/盒
        /// </summary>
        public bool Kg_盒 { set; get; }

        /// <summary>
        /// 500g
        /// </summary>
        public bool g500 { set; get; }

        /// <summary>
        /// 个
        /// </summary>
        public bool 个 { set; get; }

        /// <summary>
        /// 袋
        /// </summary>
        public bool 袋 { set; get; }

        /// <summary>
        /// 箱
        /// </summary>
        public bool 箱 { set; get; }

        /// <summary>
        /// 包
        /// </summary>
        public bool 包 { set; get; }

        /// <summary>
        /// 扎
        /// </summary>
        public bool 扎 { set; get; }

        /// <summary>
        /// 片/捆
        /// </summary>
        public bool 片_捆 { set; get; }

        /// <summary>
        /// 斜线
        /// </summary>
        public bool Slash { set; get; }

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
            //SEG680 无自动大号属性
            if (type == ESLType.SEG680Old) AutoBigger = false;
            //小数部分，居右侧（主逻辑）
            string smallNum = string.Format("0F010001F001{0}", Proc(SmallPrice, SmallPriceVisible, true));

            //大数部分，居右侧（主逻辑）
            string bigNum = string.Format("0F020002F002{0}", Proc(BigPrice, BigPriceVisible, false));

            //数量
            string unitNumStr = string.Format("11030003F003{0}", Num(Number, NumberVisible));

            //大号字体
            if (decimal.TryParse(BigPrice, out decimal bigPriceValue))
            {
                // D0 and D1 change only when BigPrice parses as a decimal; otherwise they keep the
                // values from an earlier call, which are false at first. A visible big price under
                // 10 with AutoBigger on, such as 9.5, sets D0.
                if ((bigPriceValue < 10) && AutoBigger)
                {
                    D0 = BigPriceVisible;
                }
                else
                {
                    D0 = false;
                }
                // D1 covers the other case: it is set when the big price shows and D0 is not set.
                D1 = D0 == false && BigPriceVisible;
            }

            // D2 looks only for a '.' in the raw SmallPrice text, not at a parsed value, so "0.5"
            // sets it and "5" does not.
            D2 = SmallPrice.IndexOf('.') > -1 && SmallPriceVisible;

            // Flags use only the even bits 0 to 30, one per indicator; for example, D1 plus RMB
            // gives 0x40040000, written as 40040000.
            uint flags = 0;
            if (D1)
                flags |= 1 << 30;       //bit30  D1 
            if (D2)
                flags |= 1 << 28;       //bit28  D2 
            if (SN)
                flags |= 1 << 26;       //bit26  SEG序号
            if (促销)
                flags |= 1 << 24;       //bit24  促销（ZHUANRANG）
            if (三角)
                flags |= 1 << 22;       //bit22  TRIANGLE
            if (原价)
                flags |= 1 << 20;       //bit20  原价(YUAN)
            if (RMB)
                flags |= 1 << 18;       //bit18  RMB
            if (Slash)
                flags |= 1 << 16;       //bit16  slash(XIEXIAN)
            if (Kg_盒)
                flags |= 1 << 14;       //bit14  Kg盒
            if (个)
                flags |= 1 << 12;       //bit12  个
            if (袋)
                flags |= 1 << 10;       //bit10  袋
            if (箱)
                flags |= 1 << 8;        //bit 8  箱
            if (包)
                flags |= 1 << 6;        //bit 6  包
            if (g500)
                flags |= 1 << 4;        //bit 4  500g
            if (扎)
                flags |= 1 << 2;        //bit 2  扎
            if (片_捆)
                flags |= 1 << 0;        //bit 0  双片装/捆


            // Other types, SEG680Old included, get the shorter block with no D0 byte, and no flag
            // bit carries D0.
            if (type == ESLType.SEG680 || type == ESLType.SEG773)
            {
                // D0 is sent as 40 when it is set and as 00 when it is not.
                string dk = D0 ? "40" : "00";
                PData = bigNum + smallNum + unitNumStr + "0A040004F005" + flags.ToString("X8") + dk;
            }
            else//控制指令，位于指令的结尾（由于D2没有区域位置，所以需要单独处理）SEG680老标签自动大号属性为否
            {
                PData = bigNum + smallNum + unitNumStr + "09040004F004" + flags.ToString("X8");
            }
        }


        /// <summary>
        /// Quantity always becomes six characters before encoding. A hidden field gives six spaces,
        /// longer text is cut to its first six characters, and shorter text is padded on the right,
        /// so "12" becomes "12" followed by four spaces.
        /// </summary>
        private static string Num(string data, bool show)
        {
            if (!show)
            {
                return Code.ToUnicode1(string.Empty.PadLeft(6));
            }
            else if (data.Length > 6)
            {
                return Code.ToUnicode1(data.Substring(0, 6));
            }
            else
                return Code.ToUnicode1(data.PadRight(6));
        }


        private string Proc(string data, bool show, bool isSmall)
        {
            // The OFF word is checked before visibility, so "off" or "0ff", in any case and with
            // spaces around it, gives "0FF" plus two spaces even when the field is hidden.
            if (data.Trim().ToUpper() == "0FF" || data.Trim().ToUpper() == "OFF")
            {
                return Code.ToUnicode1("0FF".PadRight(5));
            }
            
                //不显示
                if (!show)
                {
                    return Code.ToUnicode1(string.Empty.PadRight(5));
                }

                // Text that does not parse leaves priceValue at 0, so it blanks the field just
                // like a zero price.
                decimal.TryParse(data, out decimal priceValue);
                if (priceValue == decimal.Zero)
                {
                    return Code.ToUnicode1(string.Empty.PadRight(5));
                }

                data = priceValue.ToString("0.00");

                // Only the big price with AutoBigger on and a value under 10 is left-aligned;
                // every other price is right-aligned in six characters.
                if (!isSmall && priceValue < 10 && AutoBigger)
                {
                    data = data.PadRight(6);
                }
                else
                {
                    data = data.PadLeft(6);
                }

                // Dropping the '.' leaves five characters for values below 1000. For example, 12.5
                // gives " 12.50" and then " 1250", and with AutoBigger on, 3.5 gives "3.50  " and
                // then "350  ". 1234.5 gives "1234.50", which is longer than six, so no padding is
                // added and six characters remain.
                return Code.ToUnicode1(data.Replace(".", ""));
            
        }

    }
}

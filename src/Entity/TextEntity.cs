using System;
using telleLix.SDK.Core.Data;
using telleLix.SDK.Core.Enum;

namespace telleLix.SDK.Core.Entity
{
    /// <summary>
    /// 文本数据项
    /// </summary>
    [Serializable]
    public sealed class TextEntity : DataEntity
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public TextEntity()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public TextEntity(string textSize)
        {
            TextSize = EnumHelper.GetTextSize(textSize);
        }

        /// <summary>
        /// 数据项类型
        /// </summary>
        internal override FieldType Field => FieldType.Text;

        /// <summary>
        /// 是文本格式?
        /// </summary>
        internal override bool IsText => true;

        /// <summary>
        /// 文本大小
        /// </summary>
        public TextSize TextSize { set; get; }

        /// <summary>
        /// 字体大小
        /// </summary>
        private int TextSizeValue
        {
            get
            {
                int size;
                // Sizes map to codes 1 to 14 in order; any other value falls to 0.
                switch (TextSize)
                {
                    case TextSize.u7px:
                        size = 1;
                        break;

                    case TextSize.u12px:
                        size = 2;
                        break;

                    case TextSize.u16px:
                        size = 3;
                        break;

                    case TextSize.u24px:
                        size = 4;
                        break;

                    case TextSize.u32px:
                        size = 5;
                        break;

                    case TextSize.u48px:
                        size = 6;
                        break;

                    case TextSize.u64px:
                        size = 7;
                        break;

                    case TextSize.u96px:
                        size = 8;
                        break;

                    case TextSize.u128px:
                        size = 9;
                        break;

                    case TextSize.u160px:
                        size = 10;
                        break;

                    case TextSize.u192px:
                        size = 11;
                        break;

                    case TextSize.u256px:
                        size = 12;
                        break;

                    case TextSize.u320px:
                        size = 13;
                        break;

                    case TextSize.u384px:
                        size = 14;
                        break;

                    default:
                        size = 0;
                        break;
                }
                // The colour value is added to the size code, so the two must occupy separate
                // bits.
                return ColorValue + size;
            }
        }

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
            // The euro sign (20AC) is sent as the code for ¤ (00A4); this works on the characters,
            // so a 20 and an AC of two neighbouring codes stay as they are.
            string dataStr = Code.ToUnicode1(this.Data.ToString().Replace('\u20AC', '\u00A4'));
            // The byte count is (hex length + 10) / 2; for example, "AB" gives 8 hex digits and so
            // 09. It must fit in two hex digits, so the limit is 125 characters.
            if ((dataStr.Length + 10) / 2 > 0xFF)
            {
                throw new SDKException(Result.InvalidLength, "INVALID_LENGTH: Text must be at most 125 characters");
            }
            PData = string.Format("{0:X2}{1}{2:X4}{3}", (dataStr.Length + 10) / 2, Coordinate, TextSizeValue, dataStr);
        }
    }
}

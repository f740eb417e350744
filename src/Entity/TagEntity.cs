/*
 * Collects the data entities for one tag and serialises them, with an LED block, into a single
 * command string kept in PData. Prepare asks every entity for its own PData and then joins the
 * text entities, the LED block and the other entities in that order. It adds a header holding the
 * length, the tag ID and the mode byte. Data runs Prepare only while PData is empty, so a command
 * built once is reused until Prepare is called again. TagID and TagType share state through the
 * two-character prefix.
 */
using System;
using System.Collections.Generic;
using System.Text;
using telleLix.SDK.Core.Data;
using telleLix.SDK.Core.Enum;

namespace telleLix.SDK.Core.Entity
{
    /// <summary>
    /// 标签实体
    /// </summary>
    public sealed class TagEntity : IDisposable
    {
        private string tagID;

        /// <summary>
        /// 标签ESL ID
        /// </summary>
        public string TagID
        {
            get => tagID;
            set
            {
                // An eight-character ID is split: the first two characters become the prefix that
                // TagType then reads, and the rest is uppercased, so "51ab12cd" gives prefix "51"
                // and ID "AB12CD". IDs of other lengths are only uppercased and leave any earlier
                // prefix in place.
                if (value.Length == 8)
                {
                    prefix = value.Substring(0, 2);
                    tagID = value.Substring(2).ToUpper();
                }
                else
                {
                    tagID = value.ToUpper();
                }
            }
        }

        private string prefix;

        private ESLType tagType;

        /// <summary>
        /// 标签类型
        /// </summary>
        public ESLType TagType
        {
            get
            {
                // A prefix from TagID takes precedence over a value set here; the set value is
                // used only when no prefix has been stored.
                if(string.IsNullOrEmpty(prefix))
                    return tagType;
                else
                    return EnumHelper.GetESLType(prefix);
            }
            set => tagType = value;
        }

        /// <summary>
        /// 操作模式
        /// </summary>
        public Pattern Pattern { set; get; } = Pattern.UpdateDisplay;

        /// <summary>
        /// 刷新的页面
        /// </summary>
        public PageIndex PageIndex { set; get; } = PageIndex.P0;

        /// <summary>
        /// 数据列表
        /// </summary>
        public List<DataEntity> DataList { set; get; } = new List<DataEntity>();

        /// <summary>
        /// 标签状态
        /// </summary>
        public TagStatus Status { set; get; } = TagStatus.Unknow;

        /// <summary>
        /// LED数据
        /// </summary>
        internal string PData { set; get; } = string.Empty;

        /// <summary>
        /// R红色灯
        /// </summary>
        public bool R { set; get; } = false;

        /// <summary>
        /// G绿色灯
        /// </summary>
        public bool G { set; get; } = false;

        /// <summary>
        /// B蓝色灯
        /// </summary>
        public bool B { set; get; } = false;

        /// <summary>
        /// 闪烁次数
        /// </summary>
        public int Times { set; get; } = 0;

        /// <summary>
        /// 先执行灯
        /// </summary>
        public bool Before { set; get; } = false;

        /// <summary>
        /// 令牌
        /// </summary>
        public int Token { set; get; } = 0;

        /// <summary>
        /// X请求的时间
        /// </summary>
        public DateTime XTime;

        /// <summary>
        /// X请求次数
        /// </summary>
        public int XCount = 0;

        /// <summary>
        /// 数据
        /// </summary>
        internal string Data
        {
            get
            {
                // PData starts empty, so the first read builds it; later changes to DataList or to
                // the lights are not seen until Prepare is called.
                if (DataLength == 0)
                    Prepare();
                return PData;
            }
        }

        /// <summary>
        /// 数据长度
        /// </summary>
        public int DataLength { get => PData.Length; }

        /// <summary>
        /// 模式字节
        /// </summary>
        private int PatternCode
        {
            get
            {
                int p;
                // Gives the mode byte for the header. Pages step by 3 within each display pattern:
                // UpdateDisplay gives 51, 54, 57 and 60 for P0 to P3, Update is one more and
                // Display is two more. UpdateDisplayPart differs, with 48 for P0 and then 67 to
                // 69. An unknown page falls back to 52, or to 53 for Display, and an unknown
                // pattern falls back to 0x20.
                switch (Pattern)
                {
                    case Pattern.Clean:
                        p = 66;
                        break;
                    case Pattern.Display:
                        switch (PageIndex)
                        {
                            case PageIndex.P0:
                                p = 53;
                                break;
                            case PageIndex.P1:
                                p = 56;
                                break;
                            case PageIndex.P2:
                                p = 59;
                                break;
                            case PageIndex.P3:
                                p = 62;
                                break;
                            default:
                                p = 53;
                                break;
                        };
                        break;
                    case Pattern.DisplayInfor:
                        p = 0x31;
                        break;
                    case Pattern.Update:
                        switch (PageIndex)
                        {
                            case PageIndex.P0:
                                p = 52;
                                break;
                            case PageIndex.P1:
                                p = 55;
                                break;
                            case PageIndex.P2:
                                p = 58;
                                break;
                            case PageIndex.P3:
                                p = 61;
                                break;
                            default:
                                p = 52;
                                break;
                        }
                        break;
                    case Pattern.UpdateDisplayPart:
                        switch (PageIndex)
                        {
                            case PageIndex.P0:
                                p = 48;
                                break;
                            case PageIndex.P1:
                                p = 67;
                                break;
                            case PageIndex.P2:
                                p = 68;
                                break;
                            case PageIndex.P3:
                                p = 69;
                                break;
                            default:
                                p = 52;
                                break;
                        };
                        break;
                    case Pattern.UpdateDisplay:
                        switch (PageIndex)
                        {
                            case PageIndex.P0:
                                p = 51;
                                break;
                            case PageIndex.P1:
                                p = 54;
                                break;
                            case PageIndex.P2:
                                p = 57;
                                break;
                            case PageIndex.P3:
                                p = 60;
                                break;
                            default:
                                p = 52;
                                break;
                        }
                        break;
                    case Pattern.Check:
                        p = 82;
                        break;
                    default:
                        p = 0X20;
                        break;
                }
                return p;
            }
        }

        /// <summary>
        /// 准备数据
        /// </summary>
        /// <returns>数据</returns>
        public void Prepare()
        {
            bool isFirst = true;

            System.Text.StringBuilder sbData = new System.Text.StringBuilder();

            // Every entity first gets this tag's type and builds its PData, so all of them are
            // encoded before any are joined.
            DataList.ForEach(x =>
            {
                x.TagType = this.TagType;
                x.SetPData(this.TagType, this.Pattern);
            });

            // Text entities go first, in their list order, ahead of the LED block.
            DataList.FindAll(x => x.IsText).ForEach(x =>
            {
                sbData.Append(x.PData);
            });

            // A Times value of -1 selects the LED block with the fixed 7FFE field and doubled
            // colour bits; any other value is written into that field.
            if (this.Times == -1)
            {
                sbData.Append(this.LED_L);
            }
            else
            {
                sbData.Append(this.LED);
            }

            DataList.FindAll(x => !x.IsText).ForEach(x =>
            {
                // FirstFlag is true only for the first non-text entity in list order.
                x.FirstFlag = isFirst;                    //是否很第一张图片
                sbData.Append(x.PData);
                isFirst = false;
            });

            string infor = sbData.ToString();
            // The length counts the joined body plus 8. Up to 5400 it is written as four hex
            // digits, so a 1000-character body gives 03F0; above that, an 'M' and six hex digits
            // are used. The pattern code follows the tag ID as two hex digits, and '|' ends the
            // command.
            int infoLen = infor.Length + 8;

            if (infoLen > 5400) //>test 1920 ~  RF 5400~ 传输慢
            {
                PData = string.Format("M{0:X6}{1}{2:X2}{3}|", infoLen, this.TagID, this.PatternCode, infor);
            }
            else
            {
                PData = string.Format("{0:X4}{1}{2:X2}{3}|", infoLen, this.TagID, this.PatternCode, infor);
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Disposes every entity and then empties the list, so a second Dispose call does
            // nothing to them.
            DataList.ForEach(x => x.Dispose());
            DataList.Clear();
        }

        /// <summary>
        /// Both LED blocks are 07, the colour byte, Token in four hex digits and 00ED, followed by
        /// the last field. A Token below 0 or above 0xFFFF prints more than four hex digits.
        /// </summary>
        private string LED_L => string.Format("07{0:X2}{1:X4}00ED7FFE", RGB_L, this.Token);

        /// <summary>
        /// LED模式
        /// </summary>
        private string LED => string.Format("07{0:X2}{1:X4}00ED{2:X4}", RGB, this.Token, this.Times);

        private string RGB_L
        {
            get
            {
                // The colour bits are 0RGB repeated twice, so red and blue give 01010101, or 55,
                // where RGB below gives 0101, or 05.
                string bits = $"0{(R ? "1" : "0")}{(G ? "1" : "0")}{(B ? "1" : "0")}0{(R ? "1" : "0")}{(G ? "1" : "0")}{(B ? "1" : "0")}";
                return System.Convert.ToInt32(bits, 2).ToString("X2");
            }
        }

        private string RGB
        {
            get
            {
                string bits = $"0{(R ? "1" : "0")}{(G ? "1" : "0")}{(B ? "1" : "0")}";
                return System.Convert.ToInt32(bits, 2).ToString("X2");
            }
        }
    }
}

using System;
using telleLix.SDK.Core.Enum;

namespace telleLix.SDK.Core.Entity
{
    /// <summary>
    /// 线条标签实体(CDN标签不支持此功能)
    /// </summary>
    [Serializable]
    public sealed class LineEntity : DataEntity
    {
        #region Public Constructors

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public LineEntity()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public LineEntity(string lineType)
        {
            LineType = EnumHelper.GetLineType(lineType);
        }

        #endregion Public Constructors

        #region Internal Properties

        /// <summary>
        /// 标签类型
        /// </summary>
        internal override FieldType Field => FieldType.Line;

        /// <summary>
        /// 是文本格式?
        /// </summary>
        internal override bool IsText => true;

        #endregion Internal Properties

        #region Public Properties

        /// <summary>
        /// 线条方向
        /// </summary>
        public LineType LineType { get; set; }

        private object _data;

        /// <summary>
        /// 数据
        /// </summary>
        public override Object Data { get => _data; set => _data = value; }

        #endregion Public Properties

        #region Internal Methods

        /// <summary>
        /// 设置PData
        /// </summary>
        /// <param name="type"></param>
        /// <param name="pattern"></param>
        internal override void SetPData(ESLType type, Pattern pattern)
        {
            // Hline is encoded as 62 and every other value as 63.
            string lineType = LineType == LineType.Hline ? "62" : "63";
            // InvertColor is compared with true, so it works whether it is a bool or a nullable
            // bool.
            string color = InvertColor == true ? "AA" : "00";
            // Null or non-numeric data leaves len at 0, which produces a zero-length line.
            int.TryParse((this.Data ?? string.Empty).ToString(), out int len);
            if (len < 0)
                len = 0;
            // Length is written as four hex digits, e.g. 300 becomes 012C; values above 65535 need
            // more digits and make the command longer.
            PData = string.Format("07{0}{1}{2}{3:X4}", Coordinate, color, lineType, len);
        }

        #endregion Internal Methods
    }
}

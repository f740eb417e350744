/*
 * Encodes a rectangle field as a hex command built only from Coordinate, ColorValue, Height and
 * Width; RectangleType and Data take no part in SetPData.
 */
using System;
using telleLix.SDK.Core.Enum;

namespace telleLix.SDK.Core.Entity
{
    /// <summary>
    /// 矩形标签实体(CDN标签不支持此功能)
    /// </summary>
    [Serializable]
    public sealed class RectangleEntity : DataEntity
    {
        #region Public Constructors

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public RectangleEntity()
        {
        }

        #endregion Public Constructors

        #region Internal Properties

        /// <summary>
        /// 标签类型
        /// </summary>
        internal override FieldType Field => FieldType.Rectangle;

        /// <summary>
        /// 是文本格式?
        /// </summary>
        internal override bool IsText => true;

        #endregion Internal Properties

        #region Public Properties

        /// <summary>
        /// 矩形绘制方式
        /// </summary>
        public RectangleType RectangleType { set; get; } = RectangleType.Fill;

        /// <summary>
        /// 矩形高度
        /// </summary>
        public int Height { set; get; }

        /// <summary>
        /// 矩形宽度
        /// </summary>
        public int Width { set; get; }

        private string _data;

        /// <summary>
        /// 数据
        /// </summary>
        public override Object Data { get => _data.ToString(); set => _data = value.ToString(); }

        #endregion Public Properties

        #region Internal Methods

        /// <summary>
        /// 设置PData
        /// </summary>
        /// <param name="type"></param>
        /// <param name="pattern"></param>
        internal override void SetPData(ESLType type, Pattern pattern)
        {
            //注只用8位高度
            string str = string.Format("{0:X4}{1:X4}{2:X2}{3:X2}", Height, Width, Height & 0xFF, Width & 0xFF);
            // The command is 0B, the coordinate and ColorValue + 100 in four hex digits, followed
            // by the size string. That string holds height and width in four hex digits each, then
            // the low byte of each. For example, Height 300 and Width 20 give 012C00142C14. Values
            // above 0xFFFF print more than four digits and lengthen the command.
            PData = string.Format("0B{0}{1:X4}{2}", Coordinate, ColorValue + 100, str);
        }

        #endregion Internal Methods
    }
}

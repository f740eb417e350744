using System;
using System.Drawing;
using telleLix.SDK.Core.Enum;
using telleLix.SDK.Core.Data;
namespace telleLix.SDK.Core.Entity
{
    /// <summary>
    /// 图片实体
    /// </summary>
    [Serializable]
    public sealed class ImageEntity : DataEntity
    {
        /// <summary>
        /// 图片明暗显示方式
        /// </summary>
        public ImageType ImageType { get; set; } = ImageType.Image;

        /// <summary>
        /// 初始化类型
        /// </summary>
        public ImageEntity(string imageType = "")
        {
            // An empty string goes through EnumHelper as well; the property initialiser only holds
            // until this line runs.
            ImageType = EnumHelper.GetImageType(imageType);
        }

        /// <summary>
        /// 标签数据类型
        /// </summary>
        internal override FieldType Field => FieldType.Image;

        /// <summary>
        /// 是文本格式?
        /// </summary>
        internal override bool IsText => false;


        private Bitmap _data;

        /// <summary>
        /// 数据
        /// </summary>
        public override Object Data { get => _data; set => _data = value as Bitmap; }

        /// <summary>
        /// 设置PData
        /// </summary>
        /// <param name="type"></param>
        /// <param name="pattern"></param>
        internal override void SetPData(ESLType type, Pattern pattern)
        {
            // TagType must be set before encoding because GetImageData receives it.
            TagType = type;
            // This encodes the stored bitmap without the thresholding that ExImageEntity applies.
            PData = ImageProcess.GetImageData(Top, Left, _data, TagType, FirstFlag, true);
        }
    }
}

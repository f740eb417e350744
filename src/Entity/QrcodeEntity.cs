using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using telleLix.SDK.Core.Data;
using telleLix.SDK.Core.Enum;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;

namespace telleLix.SDK.Core.Entity
{
    /// <summary>
    /// 二维码实体
    /// </summary>
    [Serializable]
    public sealed class QrcodeEntity : DataEntity
    {
        /// <summary>
        /// Inner Data
        /// </summary>
        private string _data;

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public QrcodeEntity()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public QrcodeEntity(string qrcodeType, string tagType)
        {
            // Both enum values come from strings. SetPData later overwrites TagType with the tag's
            // own type.
            QrcodeType = EnumHelper.GetQrcodeType(qrcodeType);
            TagType = EnumHelper.GetESLType(tagType);
        }

        /// <summary>
        /// 二维码单位尺寸
        /// </summary>
        public int Size { set; get; }

        /// <summary>
        /// 数据项类型
        /// </summary>
        internal override FieldType Field => FieldType.Qrcode;

        /// <summary>
        /// 是文本格式?
        /// </summary>
        internal override bool IsText => false;

        /// <summary>
        /// 二维码分类
        /// </summary>
        public QrcodeType QrcodeType { get; set; }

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
            TagType = type;
            // The generated bitmap is disposed after encoding, so GetImageData must not keep a
            // reference to it.
            using (Bitmap bm = GetQrcode())
            {
                PData = ImageProcess.GetImageData(Top, Left, bm, TagType, FirstFlag, true);
            }
        }

        internal Bitmap GetQrcode()
        {
            BarcodeWriterPixelData writer = new BarcodeWriterPixelData
            {
                Format = ZXing.BarcodeFormat.QR_CODE,
                Options = new EncodingOptions
                {
                    Height = Size,
                    Width = Size,
                    Margin = 0,
                },
            };

            PixelData pd = writer.Write(this.Data.ToString());
            Bitmap bitmap = new Bitmap(pd.Width, pd.Height, PixelFormat.Format32bppRgb);
            BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, pd.Width, pd.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppRgb);

            try
            {
                // we assume that the row stride of the bitmap is aligned to 4 byte multiplied by the width of the image
                Marshal.Copy(pd.Pixels, 0, bitmapData.Scan0, pd.Pixels.Length);
            }
            finally
            {
                bitmap.UnlockBits(bitmapData);
            }

            // Every type other than Qrcode gets the result of ImageProcess.X2 instead.
            return QrcodeType == QrcodeType.Qrcode ? bitmap : ImageProcess.X2(bitmap);
        }
    }
}

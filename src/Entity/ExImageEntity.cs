/*
 * Keeps a bitmap and, when it is read through Data, turns it into a black/white or black/red/white
 * copy using the error-diffusion method chosen by ExImageType. SetPData reads Data and hands the
 * result to ImageProcess.GetImageData to build PData. It then disposes that copy but keeps the
 * stored bitmap. The stored bitmap is released only by Dispose, so SetPData needs it to still be
 * undisposed.
 */
using System;
using System.Drawing;
using telleLix.SDK.Core.Enum;
using telleLix.SDK.Core.Helpers;
using telleLix.SDK.Core.Dithering;
using telleLix.SDK.Core.Data;

namespace telleLix.SDK.Core.Entity
{
    /// <summary>
    /// 扩展图片实体
    /// </summary>
    [Serializable]
    public sealed class ExImageEntity : DataEntity
    {
        /// <summary>
        /// 扩展图片
        /// </summary>
        public ExImageType ExImageType;

        /// <summary>
        /// 标签数据类型
        /// </summary>
        internal override FieldType Field => FieldType.ExImage;

        /// <summary>
        /// 是文本格式?
        /// </summary>
        internal override bool IsText => false;

        /// <summary>
        /// 图片
        /// </summary>
        private Bitmap _data;

        /// <summary>
        /// 数据
        /// </summary>
        public override Object Data
        {
            // Each read builds a new bitmap from the stored one; the stored bitmap itself is never
            // changed here. With no bitmap stored it gives null.
            get
            {
                if (_data == null) return null;
                // The loop below reads this array as row after row, with index = y * Width + x;
                // for example, pixel (3, 2) of a 10-wide image is entry 23.
                ArgbColor[] argbs = ImageUtilities.GetPixelsFrom32BitArgbImage(_data);
                Size bmSize = _data.Size;

                IErrorDiffusion errorDiffusion = null;

                switch (ExImageType)
                {
                    case ExImageType.AtkinsonDithering:
                        errorDiffusion = new AtkinsonDithering();
                        break;
                    case ExImageType.BurksDithering:
                        errorDiffusion = new BurksDithering();
                        break;
                    case ExImageType.FloydSteinbergDithering:
                        errorDiffusion = new FloydSteinbergDithering();
                        break;
                    case ExImageType.JarvisJudiceNinkeDithering:
                        errorDiffusion = new JarvisJudiceNinkeDithering();
                        break;
                    case ExImageType.RandomDithering:
                        errorDiffusion = new RandomDithering();
                        break;
                    case ExImageType.Sierra2Dithering:
                        errorDiffusion = new Sierra2Dithering();
                        break;
                    case ExImageType.Sierra3Dithering:
                        errorDiffusion = new Sierra3Dithering();
                        break;
                    case ExImageType.SierraLiteDithering:
                        errorDiffusion = new SierraLiteDithering();
                        break;
                    case ExImageType.StuckiDithering:
                        errorDiffusion = new StuckiDithering();
                        break;
                    // Any other type returns the stored bitmap itself rather than a copy, which is
                    // why SetPData compares the result with _data before disposing it.
                    default:
                        return _data;
                }

                // Pixels are visited left to right, top to bottom, and each one is thresholded
                // before its original and new values go to Diffuse with the whole array. Any
                // change Diffuse makes to a pixel later in this order is seen when that pixel is
                // reached.
                for (int y = 0; y < bmSize.Height; y++)
                {
                    for (int x = 0; x < bmSize.Width; x++)
                    {
                        int index = y * bmSize.Width + x;
                        ArgbColor src = argbs[index];
                        ArgbColor dst = TransformPixel(src);
                        argbs[index] = dst;

                        if (errorDiffusion != null)
                        {
                            // 200, 70 and 70 are the same red, green and blue limits that
                            // TransformPixel uses for its red test, and Color is passed as its
                            // enum number.
                            errorDiffusion.Diffuse(argbs, src, dst, x, y, bmSize.Width, bmSize.Height, 200, 70, 70, (int)Color);
                        }
                    }
                }

                Bitmap bm2 = ImageUtilities.ToBitmap(argbs, bmSize);
                return bm2;
            }
            set
            {
                _data = value as Bitmap;
            }
        }



        /// <summary>
        /// 设置PData
        /// </summary>
        /// <param name="type"></param>
        /// <param name="pattern"></param>
        internal override void SetPData(ESLType type, Pattern pattern)
        {
            TagType = type;
            // Reading Data runs the whole dithering pass again on each call.
            Bitmap bm = (Bitmap)Data;
            PData = ImageProcess.GetImageData(Top, Left, bm, TagType, FirstFlag, true);
            // A dithered copy is released here; the stored bitmap stays until Dispose.
            if (bm != _data) bm.Dispose();
        }

        /// <summary>
        /// Releases the stored bitmap, without building a dithered copy first.
        /// </summary>
        public override void Dispose()
        {
            _data?.Dispose();
        }



        /// <summary>
        /// 把像素变为黑白或者黑红白
        /// </summary>
        /// <param name="pixel"></param>
        /// <returns></returns>
        private ArgbColor TransformPixel(ArgbColor pixel)
        {
            // Brightness uses the weights 0.299, 0.587 and 0.114, which add up to 1, so the result
            // stays within 0..255. For example, R=100, G=150, B=50 gives 123.65, which is cast to
            // 123; that is below 125, so the pixel becomes black.
            byte b = (byte)(pixel.R * 0.299 + pixel.G * 0.587 + pixel.B * 0.114);
            if (this.Color == FontColor.Red)
            {
                // This applies only for red output: a pixel with R above 200 and G and B below 70,
                // such as (220, 40, 40), becomes pure red, and other pixels fall back to the
                // brightness test. Alpha is kept in every case.
                if (pixel.R > 200 && pixel.G < 70 && pixel.B < 70)
                    return new ArgbColor(pixel.A, 255, 0, 0);
                else
                    return b < 125 ? new ArgbColor(pixel.A, 0, 0, 0) : new ArgbColor(pixel.A, 255, 255, 255);
            }
            else
            {
                return b < 125 ? new ArgbColor(pixel.A, 0, 0, 0) : new ArgbColor(pixel.A, 255, 255, 255);
            }
        }
    }
}

using System.ComponentModel;

namespace telleLix.SDK.Core.Dithering
{
    /// <summary>
    /// Atkinson 抖动
    /// </summary>
    [Description("Atkinson")]
    public sealed class AtkinsonDithering : ErrorDiffusionDithering
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public AtkinsonDithering()
            : base(new byte[,]
            {
                { 0, 0, 1, 1 },
                { 1, 1, 1, 0 },
                { 0, 1, 0, 0 }
            }, 3, true)
        {
        }
    }
}

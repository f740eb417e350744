/*
 * Sierra error diffusion, configured only by its constructor: a three-row kernel whose weights
 * total 32, passed with 5 and true.
 */
using System.ComponentModel;

namespace telleLix.SDK.Core.Dithering
{
    /// <summary>
    /// Sierra
    /// </summary>
    [Description("Sierra")]
    public sealed class Sierra3Dithering : ErrorDiffusionDithering
    {
        public Sierra3Dithering()
            : base(new byte[,]
            { { 0, 0, 0, 5, 3 }, { 2, 4, 5, 4, 2 }, { 0, 2, 3, 2, 0 } },
                5, true)
        { }
    }
}

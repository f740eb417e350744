/*
 * Sierra Lite error diffusion, configured only by its constructor: a two-row kernel whose weights
 * total 4, passed with 2 and true.
 */
using System.ComponentModel;

namespace telleLix.SDK.Core.Dithering
{
    /// <summary>
    /// Sierra Lite
    /// </summary>
    [Description("Sierra Lite")]
    public sealed class SierraLiteDithering : ErrorDiffusionDithering
    {
        public SierraLiteDithering()
            : base(new byte[,]
            { { 0, 0, 2 }, { 1, 1, 0 } },
                2, true)
        { }
    }
}

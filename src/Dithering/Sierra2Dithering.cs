/*
 * Two-Row Sierra error diffusion, configured only by its constructor: a two-row kernel whose
 * weights total 16, passed with 4 and true.
 */
using System.ComponentModel;

namespace telleLix.SDK.Core.Dithering
{
    /// <summary>
    /// Two-Row Sierra
    /// </summary>
    [Description("Two-Row Sierra")]
    public sealed class Sierra2Dithering : ErrorDiffusionDithering
    {
        public Sierra2Dithering()
            : base(new byte[,]
            { { 0, 0, 0, 4, 3 }, { 1, 2, 3, 2, 1 } },
                4, true)
        { }
    }
}

/*
 * Stucki error diffusion, configured only by its constructor: a three-row kernel whose weights
 * total 42, the same 42 passed next, with false.
 */
using System.ComponentModel;

namespace telleLix.SDK.Core.Dithering
{
    /// <summary>
    /// Stucki
    /// </summary>
    [Description("Stucki")]
    public sealed class StuckiDithering : ErrorDiffusionDithering
    {
        public StuckiDithering()
            : base(new byte[,]
            { { 0, 0, 0, 8, 4 }, { 2, 4, 8, 4, 2 }, { 1, 2, 4, 2, 1 } },
                42, false)
        { }
    }
}

/*
 * Jarvis, Judice & Ninke error diffusion, configured only by its constructor: a three-row kernel
 * whose weights total 48, the same 48 passed next, with false.
 */
using System.ComponentModel;

namespace telleLix.SDK.Core.Dithering
{
    /// <summary>
    /// Jarvis, Judice & Ninke
    /// </summary>
    [Description("Jarvis, Judice & Ninke")]
    public sealed class JarvisJudiceNinkeDithering : ErrorDiffusionDithering
    {
        public JarvisJudiceNinkeDithering()
            : base(new byte[,]
            { { 0, 0, 0, 7, 5 }, { 3, 5, 7, 5, 3 }, { 1, 3, 5, 3, 1 } },
                48, false)
        { }
    }
}

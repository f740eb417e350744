/*
 * Burkes error diffusion, configured only by its constructor: a two-row kernel whose weights total
 * 32, passed with 5 and true.
 */
using System.ComponentModel;

namespace telleLix.SDK.Core.Dithering
{
    /// <summary>
    /// Burkes
    /// </summary>
    [Description("Burkes")]
    public sealed class BurksDithering : ErrorDiffusionDithering
    {
        public BurksDithering()
            : base(new byte[,]
            { { 0, 0, 0, 8, 4 }, { 2, 4, 8, 4, 2 } },
                5, true)
        { }
    }
}

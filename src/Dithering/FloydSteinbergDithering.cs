/*
 * Floyd-Steinberg error diffusion, configured only by its constructor: a two-row kernel whose
 * weights total 16, passed with 4 and true.
 */
using System.ComponentModel;

namespace telleLix.SDK.Core.Dithering
{
    /// <summary>
    /// Floyd-Steinberg
    /// </summary>
    [Description("Floyd-Steinberg")]
    public sealed class FloydSteinbergDithering : ErrorDiffusionDithering
    {
        public FloydSteinbergDithering()
            : base(new byte[,]
            { { 0, 0, 7 }, { 3, 5, 1 } },
                4, true)
        { }
    }
}

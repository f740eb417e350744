/*
 * Clamps an int into the byte range before casting, so -5 becomes 0 and 300 becomes 255 instead of
 * wrapping.
 */
using System.Drawing.Imaging;
using telleLix.SDK.Core.Dithering;

namespace telleLix.SDK.Core.Helpers
{
    internal static class IntegerExtensions
    {
        internal static byte ToByte(this int value)
        {
            if (value < 0) value = 0;
            else if (value > 255) value = 255;

            return (byte)value;
        }
    }
}

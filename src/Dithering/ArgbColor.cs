/*
 * Holds a pixel as four bytes, blue at offset 0 through alpha at 3, the in-memory byte order of a
 * little-endian 32-bit ARGB value.
 */
using System.Runtime.InteropServices;

namespace telleLix.SDK.Core.Dithering
{
    /// <summary>
    /// ARGB颜色
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct ArgbColor
    {
        /// <summary>
        /// 蓝
        /// </summary>
        [FieldOffset(0)]
        public byte B;

        /// <summary>
        /// 绿
        /// </summary>
        [FieldOffset(1)]
        public byte G;

        /// <summary>
        /// 红
        /// </summary>
        [FieldOffset(2)]
        public byte R;

        /// <summary>
        /// 透明度
        /// </summary>
        [FieldOffset(3)]
        public byte A;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ArgbColor(int alpha, int red, int green, int blue)
            : this()
        {
            // Each cast keeps only the low eight bits in the default unchecked context, so 256
            // becomes 0 and -1 becomes 255.
            A = (byte)alpha;
            R = (byte)red;
            G = (byte)green;
            B = (byte)blue;
        }

        internal static ArgbColor FromArgb(byte a, byte r, byte g, byte b)
        {
            return new ArgbColor(a, r, g, b);
        }
    }
}

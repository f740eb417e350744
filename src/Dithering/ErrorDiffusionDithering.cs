using telleLix.SDK.Core.Enum;
using telleLix.SDK.Core.Helpers;

namespace telleLix.SDK.Core.Dithering
{
    /// <summary>
    /// Error diffusion by a weight matrix. Row 0 is the current row, and the current pixel sits
    /// just before row 0's first non-zero weight, so Floyd-Steinberg's { 0, 0, 7 } puts the 7 one
    /// pixel to the right.
    /// </summary>
    public abstract class ErrorDiffusionDithering : IErrorDiffusion
    {
        private readonly byte[,] _matrix;

        private readonly byte _divisor;

        private readonly bool _useShifting;

        /// <summary>
        /// Column of the matrix that holds the current pixel.
        /// </summary>
        private readonly int _start;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="matrix">Weights, row 0 being the current row</param>
        /// <param name="divisor">A shift count with useShifting, otherwise the sum of the weights</param>
        /// <param name="useShifting">Whether divisor is a shift count</param>
        protected ErrorDiffusionDithering(byte[,] matrix, byte divisor, bool useShifting)
        {
            _matrix = matrix;
            _divisor = divisor;
            _useShifting = useShifting;

            while (matrix[0, _start] == 0) _start++;
            _start--;
        }

        /// <summary>
        /// Spreads the error of each colour channel, original minus transformed, to the weighted
        /// neighbours inside the image; alpha stays. With red, a pixel inside the red limits R, G
        /// and B neither spreads error nor takes any, so red stays solid.
        /// </summary>
        public void Diffuse(ArgbColor[] data, ArgbColor original, ArgbColor transformed, int x, int y, int width, int height, int R, int G, int B, int color)
        {
            bool red = color == (int)FontColor.Red;
            if (red && IsRed(original, R, G, B)) return;

            int redError = original.R - transformed.R;
            int greenError = original.G - transformed.G;
            int blueError = original.B - transformed.B;

            for (int row = 0; row < _matrix.GetLength(0) && y + row < height; row++)
            {
                for (int col = 0; col < _matrix.GetLength(1); col++)
                {
                    int weight = _matrix[row, col];
                    int offsetX = x + col - _start;
                    if (weight == 0 || offsetX < 0 || offsetX >= width) continue;

                    int index = (y + row) * width + offsetX;
                    ArgbColor pixel = data[index];
                    if (red && IsRed(pixel, R, G, B)) continue;

                    data[index] = new ArgbColor(pixel.A,
                        (pixel.R + Scale(redError * weight)).ToByte(),
                        (pixel.G + Scale(greenError * weight)).ToByte(),
                        (pixel.B + Scale(blueError * weight)).ToByte());
                }
            }
        }

        private int Scale(int value) => _useShifting ? value >> _divisor : value / _divisor;

        /// <summary>
        /// The red limits of ExImageEntity.TransformPixel: R above R, G below G and B below B.
        /// </summary>
        internal static bool IsRed(ArgbColor pixel, int R, int G, int B) => pixel.R > R && pixel.G < G && pixel.B < B;
    }
}

using System;
using System.ComponentModel;
using telleLix.SDK.Core.Enum;

namespace telleLix.SDK.Core.Dithering
{
    /// <summary>
    /// Random 抖动
    /// </summary>
    [Description("Random")]
    public sealed class RandomDithering : IErrorDiffusion
    {
        private readonly Random _random = new Random();

        /// <summary>
        /// Sets the pixel at (x, y) black or white by its original grey value against a random
        /// threshold from 0 to 255. With red, a pixel inside the red limits stays red; alpha stays.
        /// </summary>
        public void Diffuse(ArgbColor[] data, ArgbColor original, ArgbColor transformed, int x, int y, int width, int height, int R, int G, int B, int color)
        {
            int index = y * width + x;
            if (color == (int)FontColor.Red && ErrorDiffusionDithering.IsRed(original, R, G, B))
            {
                data[index] = new ArgbColor(original.A, 255, 0, 0);
                return;
            }

            byte grey = (byte)(original.R * 0.299 + original.G * 0.587 + original.B * 0.114);
            data[index] = grey < _random.Next(256) ? new ArgbColor(original.A, 0, 0, 0) : new ArgbColor(original.A, 255, 255, 255);
        }
    }
}

/*
 * Declares Diffuse, which takes pixel data, original and transformed colors, a position and an
 * image size.
 */
namespace telleLix.SDK.Core.Dithering
{
    /// <summary>
    /// Error diffusion algorithm
    /// </summary>
    public interface IErrorDiffusion
    {
        void Diffuse(ArgbColor[] data, ArgbColor original, ArgbColor transformed, int x, int y, int width, int height, int R, int G, int B, int color);
    }
}

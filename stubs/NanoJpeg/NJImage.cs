// Stand-in for the NanoJpeg decoder library: NJImage over the StbImageSharp package.
using System;
using StbImageSharp;

namespace NanoJpeg
{
    /// <summary>
    /// Decodes one JPEG frame into RGB pixels.
    /// </summary>
    public class NJImage : IDisposable
    {
        public int Width { get; private set; }
        public int Height { get; private set; }

        /// <summary>
        /// Three bytes (R, G, B) per pixel, rows top to bottom; null until Decode.
        /// </summary>
        public byte[] Pixels { get; private set; }

        public void Decode(byte[] data)
        {
            var image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlue);
            Width = image.Width;
            Height = image.Height;
            Pixels = image.Data;
        }

        public void Dispose()
        {
            Pixels = null;
        }
    }
}

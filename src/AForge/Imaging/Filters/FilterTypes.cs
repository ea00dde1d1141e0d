/*
 * Declares image filter contracts: filters that return a new image or write into a given
 * destination, filters that modify an image in place (whole or within a rectangle), and a pixel
 * format translation map.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace AForge.Imaging.Filters
{
    public enum BayerPattern
    {
        GRBG = 0,
        BGGR = 1,
    }

    public interface IFilter
    {
        UnmanagedImage Apply(UnmanagedImage image);

        void Apply(UnmanagedImage sourceImage, UnmanagedImage destinationImage);
    }

    public interface IFilterInformation
    {
        Dictionary<PixelFormat, PixelFormat> FormatTranslations { get; }
    }

    public interface IInPlaceFilter
    {
        void ApplyInPlace(UnmanagedImage image);
    }

    public interface IInPlacePartialFilter
    {
        void ApplyInPlace(UnmanagedImage image, Rectangle rect);
    }
}

// Stand-in: no glyph recogniser is available, so this finds no glyphs.
using System.Collections.Generic;
using NanoJpeg;

namespace TALBEREL.CameraDetection
{
    public class GlyphDetection
    {
        public List<ObjectLocation> GetGlyphDetection(object viewPort, NJImage image)
        {
            return new List<ObjectLocation>();
        }
    }
}

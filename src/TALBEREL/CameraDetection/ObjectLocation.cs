using System;
using System.Drawing;

namespace TALBEREL.CameraDetection
{
    /// <summary>
    /// One object found in a camera frame, in pixels of that frame.
    /// </summary>
    public class ObjectLocation
    {
        public enum TrackingTypeEnum
        {
            Color,
            MultiColor,
            CbCr,
            Glyph,
            Object
        }

        /// <summary>
        /// The number of a glyph is its value, so (int)Glyph_3 is 3.
        /// </summary>
        public enum GlyphEnum
        {
            None = 0,
            Glyph_1 = 1,
            Glyph_2 = 2,
            Glyph_3 = 3,
            Glyph_4 = 4
        }

        public enum HorizontalLocationEnum
        {
            Left,
            Middle,
            Right
        }

        public enum VerticalLocationEnum
        {
            Top,
            Middle,
            Bottom
        }

        public TrackingTypeEnum TrackingType;
        public Rectangle Rect;
        public int CenterX;
        public int CenterY;
        public HorizontalLocationEnum HorizontalLocation = HorizontalLocationEnum.Middle;
        public VerticalLocationEnum VerticalLocation = VerticalLocationEnum.Middle;
        public string ColorName = string.Empty;
        public string ObjectName = string.Empty;
        public GlyphEnum Glyph = GlyphEnum.None;

        /// <summary>
        /// Places rect in a frame of the given size, split into thirds: a centre exactly on a
        /// third's bound counts as Middle (with a width of 320, Middle is x 106 to 214).
        /// </summary>
        public ObjectLocation(TrackingTypeEnum trackingType, Rectangle rect, int frameWidth, int frameHeight)
        {
            TrackingType = trackingType;
            Rect = rect;
            CenterX = rect.X + rect.Width / 2;
            CenterY = rect.Y + rect.Height / 2;

            if (CenterX < frameWidth / 3)
                HorizontalLocation = HorizontalLocationEnum.Left;
            else if (CenterX > frameWidth - frameWidth / 3)
                HorizontalLocation = HorizontalLocationEnum.Right;

            if (CenterY < frameHeight / 3)
                VerticalLocation = VerticalLocationEnum.Top;
            else if (CenterY > frameHeight - frameHeight / 3)
                VerticalLocation = VerticalLocationEnum.Bottom;
        }
    }
}

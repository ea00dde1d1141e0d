using System;
using Xamarin.Forms;

namespace ARC.Forms
{
    /// <summary>
    /// Lays its children out left to right in rows, starting a new row when the next child would
    /// pass the right edge; each row is as tall as its tallest child.
    /// </summary>
    public class WrapLayout : Layout<View>
    {
        private const double SPACING = 5;

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(arrange(widthConstraint, null));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            arrange(width, (child, region) => LayoutChildIntoBoundingRegion(child, new Rectangle(x + region.X, y + region.Y, region.Width, region.Height)));
        }

        /// <summary>
        /// Places the visible children in rows within the width and returns the size they take.
        /// </summary>
        private Size arrange(double width, Action<View, Rectangle> place)
        {
            double rowX = 0, rowY = 0, rowHeight = 0, usedWidth = 0;
            foreach (var child in Children)
            {
                if (!child.IsVisible)
                    continue;

                var request = child.Measure(width, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request;
                if (rowX > 0 && rowX + request.Width > width)
                {
                    rowY += rowHeight + SPACING;
                    rowX = 0;
                    rowHeight = 0;
                }

                place?.Invoke(child, new Rectangle(rowX, rowY, request.Width, request.Height));
                rowX += request.Width + SPACING;
                rowHeight = Math.Max(rowHeight, request.Height);
                usedWidth = Math.Max(usedWidth, rowX - SPACING);
            }

            return new Size(usedWidth, rowY + rowHeight);
        }
    }
}

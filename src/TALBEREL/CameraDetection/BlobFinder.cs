/*
 * Marks each pixel the match predicate accepts, reading the pixel array as three bytes per pixel
 * in red, green, blue order. It then flood-fills each marked pixel not yet taken to gather
 * 4-connected blobs, with their bounding box and pixel count. Blobs narrower or shorter than
 * minSize are dropped, and the rest become ObjectLocation entries sorted by pixel count.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using NanoJpeg;

namespace TALBEREL.CameraDetection
{
    /// <summary>
    /// Groups the matching pixels of a frame into blobs of touching pixels (left, right, up, down).
    /// </summary>
    internal static class BlobFinder
    {
        public delegate bool PixelMatch(byte r, byte g, byte b);

        /// <summary>
        /// Returns every blob at least minSize pixels wide and tall, largest (most pixels) first.
        /// </summary>
        public static List<ObjectLocation> Find(NJImage image, byte[] pixels, PixelMatch match, int minSize,
            ObjectLocation.TrackingTypeEnum trackingType, string colorName)
        {
            int w = image.Width, h = image.Height;
            var mask = new bool[w * h];
            for (int i = 0; i < mask.Length; i++)
                mask[i] = match(pixels[i * 3], pixels[i * 3 + 1], pixels[i * 3 + 2]);

            var found = new List<KeyValuePair<int, ObjectLocation>>();
            // Each pixel is pushed at most once, since its mask entry is cleared when it is
            // pushed, so w * h slots always suffice.
            var stack = new int[w * h];
            for (int start = 0; start < mask.Length; start++)
            {
                if (!mask[start]) continue;
                int top = 0, count = 0;
                int minX = w, minY = h, maxX = -1, maxY = -1;
                stack[top++] = start;
                mask[start] = false;
                while (top > 0)
                {
                    // The index is row-major: with w = 320, p = 645 is x 5, y 2.
                    int p = stack[--top], x = p % w, y = p / w;
                    count++;
                    minX = Math.Min(minX, x); maxX = Math.Max(maxX, x);
                    minY = Math.Min(minY, y); maxY = Math.Max(maxY, y);
                    if (x > 0 && mask[p - 1]) { mask[p - 1] = false; stack[top++] = p - 1; }
                    if (x < w - 1 && mask[p + 1]) { mask[p + 1] = false; stack[top++] = p + 1; }
                    if (y > 0 && mask[p - w]) { mask[p - w] = false; stack[top++] = p - w; }
                    if (y < h - 1 && mask[p + w]) { mask[p + w] = false; stack[top++] = p + w; }
                }
                var rect = new Rectangle(minX, minY, maxX - minX + 1, maxY - minY + 1);
                if (rect.Width < minSize || rect.Height < minSize) continue;
                found.Add(new KeyValuePair<int, ObjectLocation>(count,
                    new ObjectLocation(trackingType, rect, w, h) { ColorName = colorName }));
            }

            // Blobs are ordered by pixel count, not box area, so a dense small blob can come
            // before a sparse large one; List.Sort leaves ties in no fixed order.
            found.Sort((a, b) => b.Key.CompareTo(a.Key));
            return found.ConvertAll(f => f.Value);
        }
    }
}

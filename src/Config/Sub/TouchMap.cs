/*
 * Holds two pixel counts, 36 for forward moves and 72 for turns.
 */
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class TouchMap
    {
        public int TouchMapForwardPixels = 36;
        public int TouchMapTurningPixels = 72;
       
    }
}

/*
 * Floor map settings: a pause flag and forward and turning pixel amounts.
 */
namespace ARC.Config.Sub
{
    public class FloorMap
    {
        public bool Paused = false;
        public float FloorMapForwardPixels = 30.0f;
        public float FloorMapTurningPixels = 50.0f;
    }
}

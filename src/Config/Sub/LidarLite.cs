/*
 * Stores an index and the script variable name for the lidar reading.
 */
namespace ARC.Config.Sub
{
    public class LidarLite
    {
        public int TALBERELIndex;
        public string Variable = "$Lidar";
    }
}

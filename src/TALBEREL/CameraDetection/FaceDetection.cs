// Stand-in: no face detector is available, so this finds no faces.
using System.Collections.Generic;

namespace TALBEREL.CameraDetection
{
    public class FaceDetection
    {
        public List<ObjectLocation> GetObjectLocation(object viewPort, byte[] data)
        {
            return new List<ObjectLocation>();
        }
    }
}

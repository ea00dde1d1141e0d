/*
 * Snapshot settings: a save flag, a camera control name and a seconds count.
 */
namespace ARC.Config.Sub
{
    public class CameraSnapshot
    {
        public bool SnapshotSaveInteresting;
        public string SnapshotCameraControlName = "Camera";
        public int SnapshotSeconds = 360;
    }
}

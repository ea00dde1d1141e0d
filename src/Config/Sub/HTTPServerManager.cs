/*
 * HTTP server settings: port 80, image compression 30, a user list that starts with the single
 * name "admin", and camera quality 100.
 */
namespace ARC.Config.Sub
{
    public class HTTPServerManager
    {
        public int HttpServerPort = 80;
        public int ImageCompression = 30;
        public string[] HttpServerUsers = new string[] { "admin" };
        public int CameraImageQuality = 100;
    }
}

/*
 * Holds one setting, the port for the custom HTTP server, which defaults to 80.
 */
namespace ARC.Config.Sub
{
    public class HTTPCustomServerManager
    {
        public int HttpServerPort = 80;
    }
}

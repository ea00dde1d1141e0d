/*
 * An empty settings class with no fields.
 */
namespace ARC.Config.Sub
{
    public class Debug
    {
    }
}

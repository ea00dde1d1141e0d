/*
 * An empty class that holds no settings.
 */
using ARC.Config.Sub.Reusable;
using TALBEREL;

namespace ARC.Config.Sub
{
    public class MovementPad
    {
    }
}

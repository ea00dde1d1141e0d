/*
 * Declares an empty class, so an instance holds no settings.
 */
namespace ARC.Config.Sub
{
    public class VariableWatch
    {
    }
}

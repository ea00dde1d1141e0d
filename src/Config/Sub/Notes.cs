/*
 * Stores a single free-text note, which is empty by default.
 */
namespace ARC.Config.Sub
{
    public class Notes
    {
        public string Note = string.Empty;
    }
}

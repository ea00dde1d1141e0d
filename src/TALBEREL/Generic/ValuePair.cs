namespace TALBEREL.Generic
{
    /// <summary>
    /// A saved choice from a list, such as the camera device.
    /// </summary>
    public class ValuePair
    {
    }
}

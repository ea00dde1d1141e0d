/*
 * Declares a blob check contract and the orderings available for objects.
 */
namespace AForge.Imaging
{
    public interface IBlobsFilter
    {
        bool Check(Blob blob);
    }

    public enum ObjectsOrder
    {
        None = 0,
        Size = 1,
        Area = 2,
        YX = 3,
        XY = 4,
    }
}

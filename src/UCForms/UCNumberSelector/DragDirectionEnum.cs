/*
 * Enumerates two drag axes, with Vertical as the zero default.
 */
namespace ARC.UCForms.UCNumberSelector
{
    public enum DragDirectionEnum
    {
        Vertical = 0,
        Horizontal = 1,
    }
}

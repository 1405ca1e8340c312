/*
 * Four corner positions for a FidRef, numbered 0 to 3 in declaration order.
 */
namespace Visio.Enums
{
    public enum FidRefPosition
    {
        TopLeft,
        BottomLeft,
        BottomRight,
        TopRight
    }
}

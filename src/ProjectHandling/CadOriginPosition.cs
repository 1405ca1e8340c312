/*
 * Board corner of the CAD origin; its numbering differs from FidRefPosition's.
 */
namespace Visio.ProjectHandling
{
    internal enum CadOriginPosition
    {
        BottomLeft,
        BottomRight,
        TopLeft,
        TopRight
    };
}

/*
 * Units for board measurements; SetupInfo defaults to Millimeters, which is value 0.
 */
namespace Visio.ProjectHandling
{
    internal enum MeasurementUnits
    {
        Millimeters,
        Mils
    };
}

/*
 * Maps CSV columns to Component properties, taking each column index from its letter's position in
 * an order string, halved: in "N,X,Y,R,V,P", 'X' sits at index 2 and maps to column 1.
 */
using CsvHelper.Configuration;

namespace Visio.Csv
{
    internal class ComponentMap : ClassMap<Component>
    {
        public ComponentMap(string order)
        {
            Map(m => m.Name).Index(order.IndexOf('N') / 2, -1);
            Map(m => m.XCoord).Index(order.IndexOf('X') / 2, -1);
            Map(m => m.YCoord).Index(order.IndexOf('Y') / 2, -1);
            Map(m => m.Rotation).Index(order.IndexOf('R') / 2, -1);
            Map(m => m.Value).Index(order.IndexOf('V') / 2, -1);
            Map(m => m.Package).Index(order.IndexOf('P') / 2, -1);
        }
    }
}

using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Visio
{
    /// <summary>
    /// A reference board the user loads: a parts file written by ViewModelFile.SaveFile.
    /// </summary>
    public class Report
    {
        private List<Component> components;

        public Report(string filename)
        {
            components = File.ReadAllLines(filename).Where(line => line != "")
                .Select(line => new Component(new Queue<string>(line.Split('|')))).ToList();
        }

        /// <summary>
        /// The reference part of the same name, or null when the reference has none.
        /// </summary>
        public Component getReferenceComponent(Component c)
        {
            return components.FirstOrDefault(r => r.Name == c.Name);
        }
    }
}

using System.Collections.ObjectModel;

namespace Visio
{
    /// <summary>
    /// The loaded placement file: its name, text and one component collection per board.
    /// </summary>
    public class CFile
    {
        public string FileName { get; set; }
        public string Body { get; set; }
        public bool IsLoaded { get; set; }
        public ObservableCollection<Component>[] Components { get; set; }
    }
}

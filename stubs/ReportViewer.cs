// Stand-in for Microsoft.Reporting.WinForms (the report viewer is not served by NuGet here). A
// report renderer is not rebuilt: this plain stand-in lists the rows of the first data source in a
// grid, so the report window opens and shows its data.
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    public enum DisplayMode { PrintLayout }

    public class ReportDataSource
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class LocalReport
    {
        public Collection<ReportDataSource> DataSources { get; } = new Collection<ReportDataSource>();
        public bool EnableExternalImages { get; set; }
        public string ReportPath { get; set; }
    }

    public class ReportViewer : UserControl
    {
        readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true };

        public ReportViewer() { Controls.Add(grid); }

        public LocalReport LocalReport { get; } = new LocalReport();

        public void SetDisplayMode(DisplayMode mode) { }

        public void RefreshReport()
        {
            grid.DataSource = LocalReport.DataSources.Count > 0 ? LocalReport.DataSources[0].Value : null;
        }
    }
}

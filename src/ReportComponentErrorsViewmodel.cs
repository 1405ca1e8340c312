/*
 * Builds the rows of a component-errors report and shows them in the WinForms ReportViewer of the
 * given window. The constructor flattens the component groups, keeping every component when the
 * filter shows all and otherwise only those marked wrong. It pairs each kept component with its
 * reference image through the reference report, then calls Initialize to bind the list and the
 * RDLC file and render. The list is complete before Initialize runs, so the data source gets the
 * full set.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace Visio
{
    class ReportComponentErrorsViewmodel
    {

        ReportComponentErrorsWindow reportWindow;
        Microsoft.Reporting.WinForms.LocalReport report;
        Microsoft.Reporting.WinForms.ReportViewer reportViewer;
        List<ReportComponentErrorsDataObject> componentErrorsList;

        Report referenceReport;

        public ReportComponentErrorsViewmodel(ReportComponentErrorsWindow window, IEnumerable<Component>[] components, Report referenceReport, ReportFilterWindow filter)
        {
            reportWindow = window;
            reportViewer = window.reportViewer;
            componentErrorsList = new List<ReportComponentErrorsDataObject>();
            bool showAll = filter.ShowAll;

            this.referenceReport = referenceReport;

            // Rows keep the order of the groups, then the order within each group.
            foreach(IEnumerable<Component> enumerable in components)
            {
                foreach(Component c in enumerable)
                {
                    if(showAll)
                    {
                        ReportComponentErrorsDataObject d = new ReportComponentErrorsDataObject(c, getReferenceImageUri(c));
                        componentErrorsList.Add(d);
                    }        
                    else if(c.IsWrong)
                    {
                        ReportComponentErrorsDataObject d = new ReportComponentErrorsDataObject(c, getReferenceImageUri(c));
                        componentErrorsList.Add(d);
                    }
                }
            }
            

            Initialize();
        }


        private string getReferenceImageUri(Component c)
        {
            Component referenceComponent = referenceReport.getReferenceComponent(c);

            // With no reference component the result is an empty string, which the data object
            // turns into "file:".
            if (referenceComponent == null)
                return "";

            return referenceComponent.ImageUri;
        }

        void Initialize()
        {
            reportViewer.LocalReport.DataSources.Clear();

            Microsoft.Reporting.WinForms.ReportDataSource rds = new Microsoft.Reporting.WinForms.ReportDataSource();
            // This name must match the dataset name defined in the RDLC file, or the report finds
            // no data.
            rds.Name = "Dataset";
            rds.Value = componentErrorsList;
            reportViewer.LocalReport.DataSources.Add(rds);
            // Needed so the report can load images from the file: URIs built by the data objects.
            reportViewer.LocalReport.EnableExternalImages = true;
            reportViewer.LocalReport.ReportPath = ContentStart;
            reportViewer.SetDisplayMode(Microsoft.Reporting.WinForms.DisplayMode.PrintLayout);
            reportViewer.Refresh();
            reportViewer.RefreshReport();
        }
        /// <summary>
        /// Trimming the trailing backslash avoids doubling it, e.g. "C:\App\" gives
        /// "C:\App\Reports\ComponentErrorsReport.rdlc".
        /// </summary>
        private static string _path = System.AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');
        /// <summary>
        /// Resolved once from the executable's folder at type initialization, so the current
        /// directory does not affect it.
        /// </summary>
        public static string ContentStart = _path + "\\Reports\\ComponentErrorsReport.rdlc";
    }
}

/*
 * Hosts a report viewer in the window's host element and hands the window, every board's
 * components, the reference report and the filter to a ReportComponentErrorsViewmodel, which no
 * field keeps.
 */
using System.Collections.Generic;
using System.Windows;

namespace Visio
{
    /// <summary>
    /// Interaction logic for ReportComponentErrorsWindow.xaml
    /// </summary>
    public partial class ReportComponentErrorsWindow : Window
    {
        internal Microsoft.Reporting.WinForms.ReportViewer reportViewer = new Microsoft.Reporting.WinForms.ReportViewer();

        public ReportComponentErrorsWindow(IEnumerable<Component>[] components, Report referenceReport, ReportFilterWindow filter)
        {
            InitializeComponent();
            host.Child = reportViewer;
            new ReportComponentErrorsViewmodel(this, components, referenceReport, filter);
        }
    }
}

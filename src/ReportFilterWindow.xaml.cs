/*
 * Asks for report filter options: OK closes the dialog with a true result, and ShowAll tells
 * whether the show-all box is ticked.
 */
using System.Windows;

namespace Visio
{
    /// <summary>
    /// Interaction logic for ReportFilterWindow.xaml
    /// </summary>
    public partial class ReportFilterWindow : Window
    {
        public ReportFilterWindow()
        {
            InitializeComponent();
        }

        public bool ShowAll => ShowAllCheck.IsChecked == true;

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}

/*
 * Code-behind for the About dialog. A hyperlink in the dialog starts a process with the link's
 * address.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace Visio
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // Passes the link's full address to Process.Start as the file to run.
            Process.Start(e.Uri.ToString());
        }
    }
}

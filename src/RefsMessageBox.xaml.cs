/*
 * A dialog that writes the user's choice about refs into the Infos object passed to its
 * constructor. The caller reads that object after ShowDialog returns.
 */
using System.Windows;
using System.Windows.Controls;

namespace Visio
{
    /// <summary>
    /// Logica di interazione per RefsMessageBox.xaml
    /// </summary>
    public partial class RefsMessageBox : Window
    {

        Infos info;

        public RefsMessageBox(Infos pInfo)
        {
            InitializeComponent();
            info = pInfo;
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            // Choosing No is never remembered, whatever the checkbox state.
            info.RememberChoiceRefs = false;
            info.SelectedChoiceRefs = "nouse";
            this.DialogResult = true;
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            // The choice is remembered only when the checkbox is ticked; an unset box counts as
            // not ticked.
            info.RememberChoiceRefs = RemCheck.IsChecked == true;
            info.SelectedChoiceRefs = "use";
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancel leaves the Infos object unchanged.
            this.DialogResult = false;
        }
    }
}

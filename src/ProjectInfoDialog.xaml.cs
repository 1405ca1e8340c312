/*
 * A WPF dialog that collects operator and batch text, optionally pre-filled through the second
 * constructor, and exposes both as string properties for the caller to read after ShowDialog. Both
 * the OK path and the closing path replace an empty field with a placeholder, so the caller reads
 * non-empty text.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Visio
{
    /// <summary>
    /// Interaction logic for ProjectInfoDialog.xaml
    /// </summary>
    public partial class ProjectInfoDialog : Window
    {
        public ProjectInfoDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Pre-fills both text boxes so the user can confirm or edit earlier values.
        /// </summary>
        public ProjectInfoDialog(string operatore, string batch)
        {
            InitializeComponent();

            ResponseOperator.Text = operatore;
            ResponseBatch.Text = batch;

        }

        public String ResponseOperatorText
        {
            get
            {
                return ResponseOperator.Text;
            }
            set
            {
                ResponseOperator.Text = value;
            }
        }

        public String ResponseBatchText
        {
            get
            {
                return ResponseBatch.Text;
            }
            set
            {
                ResponseBatch.Text = value;
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // An empty box becomes "Unknown Batch" or "Unknown Operator"; whitespace-only text is
            // kept as typed.
            if (ResponseBatchText == "") ResponseBatchText = "Unknown Batch";
            if (ResponseOperatorText == "") ResponseOperatorText = "Unknown Operator";
            this.DialogResult = true;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Repeats the placeholder step because the window can also be closed without pressing
            // OK.
            if (ResponseBatchText == "") ResponseBatchText = "Unknown Batch";
            if (ResponseOperatorText == "") ResponseOperatorText = "Unknown Operator";
            // A result of true is left as is, so only closes that did not go through OK report
            // false.
            if (this.DialogResult != true)
                this.DialogResult = false;
        }
    }
}

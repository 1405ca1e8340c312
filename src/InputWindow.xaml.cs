/*
 * A modal prompt that hands back trimmed, non-blank text through Value with DialogResult true.
 * Closing it any other way reports false.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Visio
{
    /// <summary>
    /// Interaction logic for InputWindow.xaml
    /// </summary>
    public partial class InputWindow : Window
    {
        private string value;

        public string Value { get => value; set => this.value = value; }

        public InputWindow()
        {
            InitializeComponent();
        }

        public InputWindow(string title)
        {
            InitializeComponent();
            Title = title;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Blank or whitespace-only input is ignored, and the dialog stays open.
            if (textbox.Text.Trim().Length == 0)
                return;

            Value = textbox.Text.Trim();
            // On a window opened with ShowDialog, setting DialogResult closes it.
            DialogResult = true;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Makes a close without OK report false rather than null.
            if (!DialogResult.GetValueOrDefault())
                DialogResult = false;
        }
    }
}

/*
 * Dialog that lets the user give each board in an X by Y grid a rotation in 90-degree steps. It
 * shows one button per board, and each click advances that board's angle. BoardRotations holds the
 * angles by board number and is read by the caller after the dialog returns true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Visio
{
    /// <summary>
    /// Interaction logic for BoardsRotationWindow.xaml
    /// </summary>
    public partial class BoardsRotationWindow : Window
    {
        public List<double> BoardRotations;
        /// <summary>
        /// Numbering starts at the bottom row and runs left to right. With 2 by 2 boards, 0 and 1
        /// sit in the bottom row and 2 and 3 in the top row. BoardRotations is indexed by that
        /// number.
        /// </summary>
        public BoardsRotationWindow(int numBoardsX, int numBoardsY)
        {
            InitializeComponent();
            BoardRotations = new List<double>();
            for(int i = 0; i < numBoardsX; i++)
            {
                ColumnDefinition column = new ColumnDefinition();
                BoardsGrid.ColumnDefinitions.Add(column);
            }
            for (int i = 0; i < numBoardsY; i++)
            {
                RowDefinition row = new RowDefinition();
                BoardsGrid.RowDefinitions.Add(row);
            }

            int count = 0;
            for (int j = numBoardsY - 1; j >= 0; j--)
            {
                for(int i = 0; i < numBoardsX; i++)
                {
                    BoardRotations.Add(0);
                    Button btn = new Button();
                    btn.Content = count + " 0°";
                    btn.Click += Button_Click;
                    Grid.SetRow(btn, j);
                    Grid.SetColumn(btn, i);
                    BoardsGrid.Children.Add(btn);
                    count++;
                }
            }
        }

        /// <summary>
        /// Reads the board number from the text before the first space. It then cycles the angle 0,
        /// 90, 180, 270 and back to 0, and shows it as in "2 90°".
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button) sender;
            string content = btn.Content.ToString();
            int j = Convert.ToInt32(content.Substring(0, content.IndexOf(' ')));
            BoardRotations[j] = (BoardRotations[j] + 90) % 360;
            btn.Content = j.ToString() + " " + BoardRotations[j] + "°";
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
        /// <summary>
        /// Closing any way other than OK leaves DialogResult false, so the caller treats it as a
        /// cancel.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (DialogResult == true)
            {
                return;
            }
            DialogResult = false;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}

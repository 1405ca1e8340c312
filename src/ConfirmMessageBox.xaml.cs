/*
 * A yes/no confirmation dialog. The constructor puts the message in TextBoxMessage and makes the
 * window its own DataContext so the XAML can bind to it. Each button handler sets DialogResult,
 * which closes the window and becomes the value ShowDialog returns.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Visio
{
    /// <summary>
    /// Logica di interazione per ConfirmMessageBox.xaml
    /// </summary>
    public partial class ConfirmMessageBox : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string textBoxMessage;

        public string TextBoxMessage
        {
            get { return textBoxMessage; }
            set
            {
                textBoxMessage = value;
                NotifyPropertyChanged("TextBoxMessage");
            }
        }

        public ConfirmMessageBox(string message)
        {
            InitializeComponent();
            TextBoxMessage = message;
            this.DataContext = this;
        }

        protected void NotifyPropertyChanged(string propName)
        {
            // No handler is attached until a binding subscribes, so the constructor's first
            // assignment to TextBoxMessage finds PropertyChanged null and must skip the call.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }

}

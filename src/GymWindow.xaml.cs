using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Visio
{
    /// <summary>
    /// Interaction logic for GymWindow.xaml
    /// </summary>
    public partial class GymWindow : Window, System.ComponentModel.INotifyPropertyChanged
    {
        private string gymButton;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public ViewModelSerial Serial { get; set; }
        public string GymButton { get => gymButton; set { gymButton = value; NotifyPropertyChanged("GymButton"); } }

        public GymWindow()
        {
            InitializeComponent();
            Serial = ViewModelSerial.ViewModelSerialInstance;
            GymButton = "Start Gym";

            this.DataContext = this;
        }

        private void Gym_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only while a serial port is open.
            if (Serial != null) e.CanExecute = Serial.Com != null;
            else e.CanExecute = false;
        }

        private void Gym_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Prefs.PrefsInstance.IsGym)
            {
                Prefs.PrefsInstance.IsGym = false;
                GymButton = "Start Gym";
            }
            else
            {
                GymButton = "Stop Gym";
                string coords = Coords.Text.Replace('.', ',');
                string[] c = coords.Split('-');
                // Values pair up as x,y: "1.5-2-3-4" enqueues (1.5, 2) and (3, 4). An odd count
                // makes c[i + 1] throw.
                for(int i = 0; i < c.Length; i+=2)
                {
                    Prefs.PrefsInstance.GymQueue.Enqueue(new double[] { Convert.ToDouble(c[i]), Convert.ToDouble(c[i + 1]) });
                }
                
                Serial.Gym();
            }
        }

        protected void NotifyPropertyChanged(String propName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
        }
    }
}

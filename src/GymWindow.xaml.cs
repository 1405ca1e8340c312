/*
 * Runs a "gym" over the shared serial view model: typed coordinates are checked, paired into x,y
 * entries and queued on the shared preferences object, then the serial model is asked to start.
 * Pressing the command again only clears the IsGym flag and restores the caption. The window is
 * its own DataContext, so the button text follows GymButton through PropertyChanged.
 */
using System;
using System.Globalization;
using System.Linq;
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
        /// <summary>
        /// The setter raises PropertyChanged under the literal name "GymButton", which must match
        /// the property for the bound caption to refresh.
        /// </summary>
        public string GymButton { get => gymButton; set { gymButton = value; NotifyPropertyChanged("GymButton"); } }

        public GymWindow()
        {
            InitializeComponent();
            Serial = ViewModelSerial.ViewModelSerialInstance;
            GymButton = "Start Gym";

            // Bindings resolve against this window, so XAML can reach both Serial and GymButton.
            this.DataContext = this;
        }

        private void Gym_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // With no Serial or no Com the command stays disabled, so Gym_Executed can use Serial
            // without a null check.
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
                // For example, "1,5-2" becomes "1.5-2" and splits into "1.5" and "2".
                string coords = Coords.Text.Replace(',', '.');
                string[] c = coords.Split('-');
                // Values pair up as x,y: "1.5-2-3-4" enqueues (1.5, 2) and (3, 4), and "1,5" reads
                // as 1.5 in any culture. An odd count or a value that is no number starts nothing.
                if (c.Length % 2 != 0 || !c.All(v => double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out _)))
                {
                    Serial.ErrorMessage = "Gym needs x-y pairs of numbers, e.g. 1.5-2-3-4";
                    return;
                }
                GymButton = "Stop Gym";
                // Each step consumes two entries, which the even-count check above guarantees
                // exist.
                for(int i = 0; i < c.Length; i+=2)
                {
                    Prefs.PrefsInstance.GymQueue.Enqueue(new double[] { Convert.ToDouble(c[i], CultureInfo.InvariantCulture), Convert.ToDouble(c[i + 1], CultureInfo.InvariantCulture) });
                }
                
                // Called only after every pair has been queued.
                Serial.Gym();
            }
        }

        protected void NotifyPropertyChanged(String propName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
        }
    }
}

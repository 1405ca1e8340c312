/*
 * Edits the application's preferences in a window that keeps its own copy of each setting. The
 * constructor copies values from the shared Prefs singleton into bindable properties, taking the
 * COM port from the shared serial view model instead. It then makes itself the DataContext so the
 * controls edit those copies. Apply_Click copies the numeric and flag settings back, passes
 * camera, COM port, marker and zoom through Prefs setters, and saves to the per-user file. Import
 * reloads the copies from a JSON file, Export writes what Prefs currently holds, and Reset
 * restores the defaults and closes; toasts report each outcome.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Visio {
    public partial class Setup : Window, System.ComponentModel.INotifyPropertyChanged {
        public ViewModelFile LoadedFile { get; set; }
        /// <summary>
        /// Shared serial view model: its Com seeds the COM field, and its IsAutoUpdating flag
        /// blocks camera changes here and in Apply_Click.
        /// </summary>
        public ViewModelSerial Serial { get; set; }

        /// <summary>
        /// Holds the same object as Prefs.PrefsInstance, so the handlers reach the same settings
        /// through either name.
        /// </summary>
        public Prefs Preferences { get; set; }

        private string marker;
        /// <summary>
        /// Marker, Com and Camera raise PropertyChanged only when the new string differs from the
        /// stored one.
        /// </summary>
        public string Marker {
            get { return this.marker; }
            set {
                if (this.marker == value)
                    return;
                this.marker = value;
                NotifyPropertyChanged("Marker");
            }
        }

        private string com;
        public string Com {
            get { return this.com; }
            set {
                if (this.com == value)
                    return;
                this.com = value;
                NotifyPropertyChanged("Com");
            }
        }

        private string camera;
        public string Camera {
            get { return this.camera; }
            set {
                if (this.camera == value)
                    return;
                this.camera = value;
                NotifyPropertyChanged("Camera");
            }
        }

        /// <summary>
        /// The numeric and flag properties from here on are staging copies of Prefs values. They
        /// raise PropertyChanged on every set, even when the value is unchanged.
        /// </summary>
        private double multiplierX;
        public double MultiplierX {
            get {
                return multiplierX;
            }
            set {
                this.multiplierX = value;
                NotifyPropertyChanged("MultiplierX");
            }
        }

        private double multiplierY;
        public double MultiplierY { 
            get {
                return multiplierY;
            }
            set {
                this.multiplierY = value;
                NotifyPropertyChanged("MultiplierY");
            }
        }

        private double maxJogX;
        public double MaxJogX
        {
            get
            {
                return maxJogX;
            }
            set
            {
                this.maxJogX = value;
                NotifyPropertyChanged("MaxJogX");
            }
        }

        private double maxJogY;
        public double MaxJogY
        {
            get
            {
                return maxJogY;
            }
            set
            {
                this.maxJogY = value;
                NotifyPropertyChanged("MaxJogY");
            }
        }

        private double jogMovement;
        public double JogMovement
        {
            get { return this.jogMovement; }
            set
            {
                this.jogMovement = value;
                NotifyPropertyChanged("JogMovement");
            }
        }

        private int offsetZeroX;
        public int OffsetZeroX
        {
            get { return this.offsetZeroX; }
            set
            {
                this.offsetZeroX = value;
                NotifyPropertyChanged("OffsetZeroX");
            }
        }

        private int offsetZeroY;
        public int OffsetZeroY
        {
            get { return this.offsetZeroY; }
            set
            {
                this.offsetZeroY = value;
                NotifyPropertyChanged("OffsetZeroY");
            }
        }

        private int shotDelay;
        public int ShotDelay {
            get { return this.shotDelay; }
            set {
                shotDelay = value;
                NotifyPropertyChanged("ShotDelay");
            }
        }

        private double zoom;
        public double Zoom
        {
            get { return this.zoom; }
            set
            {
                zoom = value;
                NotifyPropertyChanged("Zoom");
            }
        }

        private int stepRecSx;
        public int StepRecSx
        {
            get { return this.stepRecSx; }
            set {
                stepRecSx = value;
                NotifyPropertyChanged("StepRecSx");
            }
        }

        private int stepRecDx;
        public int StepRecDx
        {
            get { return this.stepRecDx; }
            set {
                stepRecDx = value;
                NotifyPropertyChanged("StepRecDx");
            }
        }

        private int stepRecUp;
        public int StepRecUp
        {
            get { return this.stepRecUp; }
            set {
                stepRecUp = value;
                NotifyPropertyChanged("StepRecUp");
            }
        }
        
        private int stepRecDown;
        public int StepRecDown
        {
            get { return this.stepRecDown; }
            set {
                stepRecDown = value;
                NotifyPropertyChanged("StepRecDown");
            }
        }

        private double hueWarningScore;
        public double HueWarningScore {
            get { return this.hueWarningScore; }
            set {
                hueWarningScore = value;
                NotifyPropertyChanged("HueWarningScore");
            }
        }
        private double grayscaleWarningScore;
        public double GrayscaleWarningScore {
            get { return this.grayscaleWarningScore; }
            set {
                grayscaleWarningScore = value;
                NotifyPropertyChanged("GrayscaleWarningScore");
            }
        }
        private double hueErrorScore;
        public double HueErrorScore {
            get { return this.hueErrorScore; }
            set {
                hueErrorScore = value;
                NotifyPropertyChanged("HueErrorScore");
            }
        }

        private double grayscaleErrorScore;
        public double GrayscaleErrorScore {
            get { return this.grayscaleErrorScore; }
            set {
                grayscaleErrorScore = value;
                NotifyPropertyChanged("GrayscaleErrorScore");
            }
        }

        private bool automaticMoveOnFidRefSet;
        public bool AutomaticMoveOnFidRefSet {
            get { return this.automaticMoveOnFidRefSet; }
            set
            {
                automaticMoveOnFidRefSet = value;
                NotifyPropertyChanged("AutomaticMoveOnFidRefSet");
            }
        }

        private bool automaticallyCompareComponents;
        public bool AutomaticallyCompareComponents
        {
            get { return this.automaticallyCompareComponents; }
            set
            {
                automaticallyCompareComponents = value;
                NotifyPropertyChanged("AutomaticallyCompareComponents");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the named property. When nothing has subscribed, the event is
        /// null and the call does nothing.
        /// </summary>
        protected void NotifyPropertyChanged(String propName) {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
        }
        /// <summary>
        /// Assigned near the end of the constructor, after the marker item has been selected.
        /// </summary>
        public ToastViewModel Toast;

        public Setup() {
            InitializeComponent();
            // Lists the COM port names present when the window opens; this list is set only here.
            ComComboBox.ItemsSource = System.IO.Ports.SerialPort.GetPortNames();
            // Offers the names of the DirectShow video input devices, so Camera holds a device
            // name, not a device object.
            CamComboBox.ItemsSource = WPFMediaKit.DirectShow.Controls.MultimediaUtil.VideoInputDevices.Select(d => d.Name);
            LoadedFile = ViewModelFile.ViewModelFileInstance;
            Serial = ViewModelSerial.ViewModelSerialInstance;

            Preferences = Prefs.PrefsInstance;
            MultiplierX = Preferences.MultiplierX;
            MultiplierY = Preferences.MultiplierY;
            MaxJogX = Preferences.MaxJogX;
            MaxJogY = Preferences.MaxJogY;
            JogMovement = Preferences.JogMovement;
            OffsetZeroX = Preferences.OffsetZeroX;
            OffsetZeroY = Preferences.OffsetZeroY;
            ShotDelay = Preferences.ShotDelay;
            Zoom = Preferences.Zoom;
            // The COM port is read from the serial view model here, while Import_Click and
            // Apply_Click work with Prefs.ComName.
            Com = Serial.Com;
            Camera = Preferences.CameraName;
            StepRecDown = Preferences.StepRecDown;
            StepRecUp = Preferences.StepRecUp;
            StepRecDx = Preferences.StepRecDx;
            StepRecSx = Preferences.StepRecSx;
            
            HueWarningScore = Preferences.HueWarningScore;
            GrayscaleWarningScore = Preferences.GrayscaleWarningScore;
            HueErrorScore = Preferences.HueErrorScore;
            GrayscaleErrorScore = Preferences.GrayscaleErrorScore;
            AutomaticMoveOnFidRefSet = Preferences.AutomaticMoveOnFidRefSet;
            AutomaticallyCompareComponents = Preferences.AutomaticallyCompareComponents;
            Marker = getMarkerTypeFromUri(Preferences.MarkerUri);
            // Selects the item whose content equals the label. For example, "images/marker.png"
            // gives "Large" and selects the "Large" item. An unknown URI gives an empty label,
            // FirstOrDefault finds no item, and the selection is left empty.
            ComboBoxMarker.SelectedItem = ComboBoxMarker.Items.Cast<ComboBoxItem>().FirstOrDefault(i => (string)i.Content == Marker);
            Toast = new ToastViewModel();


            // Bindings in the window resolve against this object's properties, and PropertyChanged
            // keeps them current after later sets.
            this.DataContext = this;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            String markerType = ComboBoxMarker.SelectedValue.ToString();
            // Keeps the text after the first space of the selected value's string. For example,
            // "System.Windows.Controls.ComboBoxItem: Very Large" becomes "Very Large", which
            // matches the labels from getMarkerTypeFromUri.
            markerType = markerType.Substring(markerType.IndexOf(' ')).Trim();
            // Reselecting the marker already stored in Prefs does nothing. Otherwise SetMarkerUri
            // stores the choice, and its return value becomes Marker.
            if (markerType == getMarkerTypeFromUri(Preferences.MarkerUri)) { }
            else {
                Marker = Prefs.PrefsInstance.SetMarkerUri(markerType);
            }
        }

        /// <summary>
        /// Vetoes a camera pick while the serial view model is auto-updating: it shows a warning
        /// and sets Camera back to the saved name. A pick equal to the saved camera returns early.
        /// Any other pick only changes Camera, and it reaches Prefs in Apply_Click.
        /// </summary>
        private void CamComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (Preferences.CameraName == Camera) return;
            if (Serial.IsAutoUpdating) {
                Toast.ShowWarning("Can't change Camera while Auto Shot is working!");
                Camera = Preferences.CameraName;
            }
        }

        /// <summary>
        /// Exports what Prefs holds now, so edits in this window that have not been applied are not
        /// in the file.
        /// </summary>
        private void Export_Click(object sender, RoutedEventArgs e) {

            // Configure save file dialog box
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.FileName = "config"; // Default file name
            dlg.DefaultExt = ".json"; // Default file extension
            dlg.Filter = "JSON File (.json)|*.json"; // Filter files by extension

            // Show save file dialog box
            Nullable<bool> result = dlg.ShowDialog();
            // ShowDialog returns a nullable bool, and only true (the user confirmed a file name)
            // leads to the export.
            if (result == true) {
                bool saved = Prefs.PrefsInstance.SavePrefs(dlg.FileName);
                if (saved) {
                    Toast.ShowSuccess("Preferences exported to " + dlg.FileName + "!");
                } else {
                    Toast.ShowError("Couldn't export preferences, try again!");
                }

            }
        }

        private void Import_Click(object sender, RoutedEventArgs e) {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "JSON File (.json)|*.json"; // Filter files by extension

            // Show open file dialog box
            Nullable<bool> result = dlg.ShowDialog();
            if (result == true) {
                // ImportPrefs loads the file into the shared Prefs instance, and the assignments
                // below refresh the window's fields from it. SetCamera, SetCom, SetZoom and the
                // save to the per-user file are called only from Apply_Click, so the message asks
                // the user to save.
                bool imported = Prefs.PrefsInstance.ImportPrefs(dlg.FileName);
                if (imported) {
                    Toast.ShowSuccess("Preferences imported" + dlg.FileName + "!\nPress Save to apply!");
                    MultiplierX = Prefs.PrefsInstance.MultiplierX;
                    MultiplierY = Prefs.PrefsInstance.MultiplierY;
                    MaxJogX = Prefs.PrefsInstance.MaxJogX;
                    MaxJogY = Prefs.PrefsInstance.MaxJogY;
                    JogMovement = Prefs.PrefsInstance.JogMovement;
                    OffsetZeroX = Prefs.PrefsInstance.OffsetZeroX;
                    OffsetZeroY = Prefs.PrefsInstance.OffsetZeroY;
                    // Unlike the constructor, this takes the COM port from Prefs.ComName.
                    Com = Prefs.PrefsInstance.ComName;
                    Camera = Prefs.PrefsInstance.CameraName;
                    ShotDelay = Prefs.PrefsInstance.ShotDelay;
                    Zoom = Prefs.PrefsInstance.Zoom;
                    StepRecDown = Prefs.PrefsInstance.StepRecDown;
                    StepRecUp = Prefs.PrefsInstance.StepRecUp;
                    StepRecSx = Prefs.PrefsInstance.StepRecSx;
                    StepRecDx = Prefs.PrefsInstance.StepRecDx;
                    GrayscaleWarningScore = Prefs.PrefsInstance.GrayscaleWarningScore;
                    HueWarningScore = Prefs.PrefsInstance.HueWarningScore;
                    GrayscaleErrorScore = Prefs.PrefsInstance.GrayscaleErrorScore;
                    HueErrorScore = Prefs.PrefsInstance.HueErrorScore;
                    AutomaticMoveOnFidRefSet = Prefs.PrefsInstance.AutomaticMoveOnFidRefSet;
                    AutomaticallyCompareComponents = Prefs.PrefsInstance.AutomaticallyCompareComponents;
                } else {
                    Toast.ShowSuccess("Couldn't import preferences, try again!");
                }
            }
        }

        private void ComComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {

        }

        /// <summary>
        /// Marker, camera and COM port are applied first, through Prefs setters that receive the
        /// chosen value. The camera is skipped when it is empty, unchanged, or auto-updating is
        /// running; the COM port is skipped when empty or unchanged. The remaining fields are then
        /// copied as they are and saved.
        /// </summary>
        private void Apply_Click(object sender, RoutedEventArgs e) {

            if (this.ComboBoxMarker.SelectedValue != null)
            {
                var marker = this.ComboBoxMarker.SelectedValue.ToString();
                // Uses the same parsing as ComboBox_SelectionChanged. For example,
                // "...ComboBoxItem: Small" gives "Small".
                marker = marker.Substring(marker.IndexOf(' ')).Trim();
                if (marker != "" && marker != null)
                {
                    Prefs.PrefsInstance.SetMarkerUri(marker);
                }
            }

            if (Camera != null && Camera != "" && Camera != Prefs.PrefsInstance.CameraName && !Serial.IsAutoUpdating) {
                // The stored name is written as well as passed to SetCamera. The check above
                // compares against this name, so the next Apply with the same camera skips this
                // block.
                Prefs.PrefsInstance.CameraName = Camera;
                Prefs.PrefsInstance.SetCamera(Camera);
            }
            if (Com != "" && Com != null && Com != Prefs.PrefsInstance.ComName) {
                Prefs.PrefsInstance.ComName = Com;
                Prefs.PrefsInstance.SetCom(Com);
            }
  
            Prefs.PrefsInstance.MultiplierX = MultiplierX;
            Prefs.PrefsInstance.MultiplierY = MultiplierY;
            Prefs.PrefsInstance.MaxJogX = MaxJogX;
            Prefs.PrefsInstance.MaxJogY = MaxJogY;
            Prefs.PrefsInstance.JogMovement = JogMovement;
            Prefs.PrefsInstance.OffsetZeroX = OffsetZeroX;
            Prefs.PrefsInstance.OffsetZeroY = OffsetZeroY;
            Prefs.PrefsInstance.ShotDelay = ShotDelay;
            // Zoom is passed to SetZoom rather than assigned like the fields around it.
            Prefs.PrefsInstance.SetZoom(Zoom);
            Prefs.PrefsInstance.StepRecDown = StepRecDown;
            Prefs.PrefsInstance.StepRecUp = StepRecUp;
            Prefs.PrefsInstance.StepRecSx = StepRecSx;
            Prefs.PrefsInstance.StepRecDx = StepRecDx;
            Prefs.PrefsInstance.GrayscaleWarningScore = GrayscaleWarningScore;
            Prefs.PrefsInstance.HueWarningScore = HueWarningScore;
            Prefs.PrefsInstance.GrayscaleErrorScore = GrayscaleErrorScore;
            Prefs.PrefsInstance.HueErrorScore = HueErrorScore;
            Prefs.PrefsInstance.AutomaticMoveOnFidRefSet = AutomaticMoveOnFidRefSet;
            Prefs.PrefsInstance.AutomaticallyCompareComponents = AutomaticallyCompareComponents;
            // SavePrefs reads this value as the mark for the per-user config file under AppData.
            bool saveprefs = Prefs.PrefsInstance.SavePrefs("SMDVISIO\\conf");
            // Blocks the calling thread for one second before the result is reported.
            Thread.Sleep(1000);
            // The window closes only when the save succeeds, so after a failure the edits stay in
            // place for another try.
            if (saveprefs) {
                Toast.ShowSuccess("Preferences saved!");
                Close();
            } else {
                Toast.ShowError("Couldn't save preferences, try again!");
            }


        }

        private void Reset_Click(object sender, RoutedEventArgs e) {
            // RestoreDefault acts on the shared Prefs. The window then closes without copying its
            // own fields back, so any unapplied edits are dropped.
            Prefs.PrefsInstance.RestoreDefault();
            Toast.ShowInformation("Preferences restored to default.");
            Close();
        }

        //For preventing the user from adding chars that are not double
        private bool IsDouble(String s) {
            // Checks one piece of typed text: only digits and dots pass. For example, "7" and "."
            // pass, while "-", "," and letters fail, and the handler below then marks the input as
            // handled so it is not entered.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^[0-9\\.]+$");
            return regex.IsMatch(s);
        }

        private void TextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e) {
            if (!IsDouble(e.Text))
                e.Handled = true;
        }

        private void TextBox_PreviewTextInputInt(object sender, System.Windows.Input.TextCompositionEventArgs e) {
            if (!IsInt(e.Text))
                e.Handled = true;
        }

        private bool IsInt(String s) {
            // Digits only, so a dot or a sign typed into an integer box is rejected.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^[0-9]+$");
            return regex.IsMatch(s);
        }

        /// <summary>
        /// Maps each of the five marker image paths to the label shown in the marker combo box. Any
        /// other string, including null, falls to default and gives an empty label.
        /// </summary>
        private String getMarkerTypeFromUri(String uri) {
            switch (uri) {
                case "images/markerSmall.png":
                    return "Small";
                case "images/markerMedium.png":
                    return "Medium";
                case "images/marker.png":
                    return "Large";
                case "images/markerBig.png":
                    return "Very Large";
                case "images/markerXBig.png":
                    return "Extra Large";
                default:
                    return "";
            }
        }
    }
}

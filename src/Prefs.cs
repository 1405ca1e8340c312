/*
 * Keeps the application's settings in one shared instance that is created on first use, and saves
 * them as JSON under the user's roaming application-data folder. LoadPrefs reads config.json into
 * the properties through their setters, or writes a new file when none exists. It then calls
 * InitPrefs, which passes the stored port, camera, marker and zoom settings to the ViewModelSerial
 * and Camera singletons. SavePrefs, ImportPrefs and RestoreDefault move values between the
 * instance and JSON through the JsonPrefs type. Some setters raise property notifications through
 * BaseINPC, and marker, serial port and zoom changes are also announced through separate events.
 */
using CsvHelper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace Visio
{
    /// <summary>
    /// The constructor is private, so PrefsInstance is the only way to get an instance, and every
    /// caller shares the same object.
    /// </summary>
    public class Prefs : BaseINPC
    {
        private string separator;
        /// <summary>
        /// These events are raised only through the On* methods below. Every call to them in this
        /// class passes null EventArgs, so handlers must not dereference the args.
        /// </summary>
        public event EventHandler MarkerChanged;
        public event EventHandler CameraChanged;
        public event EventHandler ComChanged;
        public event EventHandler ZoomChanged;
        private string markerUri;
        private string cameraName;
        private string comName;
        private double multiplierX;
        private double multiplierY;
        private double maxJogX;
        private double maxJogY;
        private double jogMovement;
        private string measurementUnit;
        /// <summary>
        /// Resolved once, when the instance is built. Every config path in this class is combined
        /// under it.
        /// </summary>
        private string appdataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        private int offsetZeroX;
        private int offsetZeroY;
        private static Prefs prefs;
        private bool isGym;
        /// <summary>
        /// Loading and importing append to this queue rather than replace it, while RestoreDefault
        /// swaps in a new queue object.
        /// </summary>
        private Queue<double[]> gymQueue;
        private string headerOrder;
        private int shotDelay;
        private double zoom;
        private int stepRecSx;
        private int stepRecDx;
        private int stepRecUp;
        private int stepRecDown;
        private double grayscaleWarningScore;
        private double hueWarningScore;
        private double grayscaleErrorScore;
        private double hueErrorScore;
        private bool automaticallyCompareComponents;

        /// <summary>
        /// Builds the instance on the first read and returns the same object on every later read.
        /// </summary>
        public static Prefs PrefsInstance
        {
            get
            {
                if (prefs == null)
                {
                    prefs = new Prefs();
                }
                return prefs;
            }
        }
        /// <summary>
        /// Plain setter with no notification; SetMarkerUri is the path that also raises
        /// MarkerChanged.
        /// </summary>
        public string MarkerUri { get => markerUri; set => markerUri = value; }
        /// <summary>
        /// Notifies on every assignment, even when the value is unchanged, unlike the multiplier
        /// setters.
        /// </summary>
        public string CameraName
        {
            get => cameraName;
            set {
                cameraName = value;
                NotifyPropertyChanged("CameraName");
            }
        }
        
        /// <summary>
        /// A value outside 1 to 999.9 is stored as 1. The jog step's default of 0.1 is outside
        /// that range too, so it is stored as 1.
        /// </summary>
        public double MultiplierX
        {
            get => multiplierX;
            set
            {
                // Assigning the current value does nothing. An out-of-range value is stored as 1
                // without any notification. Example: 5.335 is stored and announced, while 1500
                // silently becomes 1.
                if (multiplierX != value)
                {
                    if (value < 1 || value > 999.9)
                    {
                        multiplierX = 1;
                    }
                    else
                    {
                        multiplierX = value;
                        NotifyPropertyChanged("MultiplierX");
                    }
                }
            }
        }
        public double MultiplierY
        {
            get => multiplierY;
            set
            {
                // Same rule as MultiplierX: for example 0.5 is stored as 1 and nothing is
                // notified.
                if (multiplierY != value)
                {
                    if (value < 1 || value > 999.9)
                    {
                        multiplierY = 1;
                    }
                    else
                    {
                        multiplierY = value;
                        NotifyPropertyChanged("MultiplierY");
                    }
                }
            }
        }
        public double JogMovement
        {
            get => jogMovement;
            set
            {
                // The jog step uses the same 1 to 999.9 rule as the multipliers, and a replaced
                // value raises no notification.
                if (jogMovement != value)
                {
                    if (value < 1 || value > 999.9)
                    {
                        jogMovement = 1;
                    }
                    else
                    {
                        jogMovement = value;
                        NotifyPropertyChanged("JogMovement");
                    }
                }
            }
        }
        public double MaxJogX
        {
            // No range check here, unlike the multipliers, so 9999.9 or any other value is stored
            // as given. Notification happens only on an actual change.
            get => maxJogX; set
            {
                if (maxJogX != value) {
                    maxJogX = value;
                    NotifyPropertyChanged("MaxJogX");
                }
            }
        }
        public double MaxJogY
        {
            get => maxJogY; set
            {
                if (maxJogY != value)
                {
                    maxJogY = value;
                    NotifyPropertyChanged("MaxJogY");
                }
            }
        }
        /// <summary>
        /// None of LoadPrefs, ImportPrefs or RestoreDefault assigns this, so it keeps its in-memory
        /// value across them.
        /// </summary>
        public bool IsGym { get => isGym; set => isGym = value; }
        public Queue<double[]> GymQueue { get => gymQueue; set => gymQueue = value; }
        /// <summary>
        /// Setting this alone only stores the name. SetCom is the path that opens the port first
        /// and raises ComChanged.
        /// </summary>
        public string ComName
        {
            get => comName;
            set {

                comName = value;
                NotifyPropertyChanged("ComName");
            }
        }
        public string MeasurementUnit { get => measurementUnit; set => measurementUnit = value; }

        /// <summary>
        /// Assigned in the constructor and RestoreDefault, but not copied by LoadPrefs or
        /// ImportPrefs.
        /// </summary>
        public string Separator { get=>separator; set => separator = value; }

        /// <summary>
        /// The constructor and RestoreDefault write the backing field directly, so they bypass this
        /// notification.
        /// </summary>
        public string HeaderOrder { get => headerOrder;
            set {
                headerOrder = value;
                NotifyPropertyChanged("HeaderOrder");
            }
        }
        public int OffsetZeroX { get => offsetZeroX;
            set {
                offsetZeroX = value;
                NotifyPropertyChanged("OffsetZeroX");
            }
        }

        public int OffsetZeroY { get => offsetZeroY;
            set {
                offsetZeroY = value;
                NotifyPropertyChanged("OffsetZeroY");
            }
        }
        public int ShotDelay { get => shotDelay;
            set {
                shotDelay = value;
                NotifyPropertyChanged("ShotDelay");
            }
        }
        public double Zoom {
            get => zoom;
            set {
                zoom = value;
                NotifyPropertyChanged("Zoom");
            }
        }
        /// <summary>
        /// These step values and the score properties below have no validation or notification.
        /// ImportPrefs writes the step fields directly, while LoadPrefs uses these setters, with
        /// the same effect.
        /// </summary>
        public int StepRecSx { get => stepRecSx; set => stepRecSx = value; }
        public int StepRecDx { get => stepRecDx; set => stepRecDx = value; }
        public int StepRecUp { get => stepRecUp; set => stepRecUp = value; }
        public int StepRecDown { get => stepRecDown; set => stepRecDown = value; }
        /// <summary>
        /// Defaults are 5000 for both warning scores and 10000 for both error scores.
        /// </summary>
        public double GrayscaleWarningScore { get => grayscaleWarningScore; set => grayscaleWarningScore = value; }
        public double HueWarningScore { get => hueWarningScore; set => hueWarningScore = value; }
        public double GrayscaleErrorScore { get => grayscaleErrorScore; set => grayscaleErrorScore = value; }
        public double HueErrorScore { get => hueErrorScore; set => hueErrorScore = value; }
        public bool AutomaticMoveOnFidRefSet { get; set; }
        public bool AutomaticallyCompareComponents { get => automaticallyCompareComponents; set => automaticallyCompareComponents = value; }

        /// <summary>
        /// Some defaults go through setters and some are written straight to fields. Example:
        /// multiplierX starts at 0, so assigning 5.335 passes both the inequality and range checks
        /// and is stored with a notification.
        /// </summary>
        private Prefs()
        {
            this.MarkerUri = "images/markerXBig.png";
            this.CameraName = "";
            this.ComName = "";
            this.MultiplierX = 5.335;
            this.MultiplierY = 5.335;
            this.JogMovement = 0.1;
            this.MaxJogX = 9999.9;
            this.MaxJogY = 9999.9;
            this.IsGym = false;
            this.GymQueue = new Queue<double[]>();
            this.MeasurementUnit = "mm";
            this.Separator= " ";
            this.headerOrder = "N,X,Y,R,V,P";
            this.OffsetZeroY = this.OffsetZeroX=0;
            this.shotDelay = 5;
            // Reads defZoom from Camera.CameraInstance, so building Prefs also touches the Camera
            // singleton.
            this.zoom = Camera.CameraInstance.defZoom;
            this.stepRecDown = this.stepRecUp = this.stepRecDx = this.stepRecSx = 0;
            this.hueWarningScore = this.grayscaleWarningScore = 5000;
            this.hueErrorScore = this.grayscaleErrorScore = 10000;
            this.AutomaticMoveOnFidRefSet = false;
            this.AutomaticallyCompareComponents = false;
            
        }

        /// <summary>
        /// Ends with InitPrefs, so ports and camera are initialised as a side effect. Calling it a
        /// second time appends the stored GymQueue entries again.
        /// </summary>
        public void LoadPrefs()
        {
            // Creating the conf folder first keeps the write in the else branch from failing on a
            // missing directory. CreateDirectory also creates the SMDVISIO parent.
            if (!Directory.Exists(Path.Combine(appdataPath, "SMDVISIO\\conf")))
            {
                Directory.CreateDirectory(Path.Combine(appdataPath, "SMDVISIO\\conf"));
            }
            var path = Path.Combine(appdataPath, "SMDVISIO\\conf\\config.json");
            if (ConfExists(path))
            {
                string jsonString = File.ReadAllText(path);
                // Values go through the property setters, so the 1 to 999.9 rule and the
                // notifications apply to loaded values. Separator, HeaderOrder and IsGym are not
                // read back. With no try/catch here, an unreadable file or malformed JSON throws
                // to the caller, and JSON that deserializes to null throws on the next line.
                JsonPrefs prefs = JsonConvert.DeserializeObject<JsonPrefs>(jsonString);
                CameraName = prefs.CameraName;
                ComName = prefs.ComName;
                MarkerUri = prefs.MarkerUri;
                JogMovement = prefs.JogMovement;
                MultiplierX = prefs.MultiplierX;
                MultiplierY = prefs.MultiplierY;
                MaxJogX = prefs.MaxJogX;
                MaxJogY = prefs.MaxJogY;
                MeasurementUnit = prefs.MeasurementUnit;
                OffsetZeroX = prefs.OffsetZeroX;
                OffsetZeroY = prefs.OffsetZeroY;
                ShotDelay = prefs.ShotDelay;
                Zoom = prefs.Zoom;
                StepRecSx = prefs.StepRecSx;
                StepRecDx = prefs.StepRecDx;
                StepRecUp = prefs.StepRecUp;
                StepRecDown = prefs.StepRecDown;
                HueWarningScore= prefs.HueWarningScore;
                GrayscaleWarningScore = prefs.GrayscaleWarningScore;
                HueErrorScore = prefs.HueErrorScore;
                GrayscaleErrorScore = prefs.GrayscaleErrorScore;
                AutomaticMoveOnFidRefSet = prefs.AutomaticMoveOnFidRefSet;
                AutomaticallyCompareComponents = prefs.AutomaticallyCompareComponents;
                // Entries are appended after any already queued. A file without a GymQueue leaves
                // the queue as it is.
                if (prefs.GymQueue != null)
                {
                    foreach (var item in prefs.GymQueue)
                    {
                        GymQueue.Enqueue(item);
                    }
                }
            }
            else
            {
                
                // When no file exists, the JsonPrefs produced by ExportFromPrefs is written as the
                // initial config.json.
                JsonPrefs defpref = JsonPrefs.ExportFromPrefs();
                string json = JsonConvert.SerializeObject(defpref);
                File.WriteAllText(path, json);
            }
            // Runs in both branches, so devices are initialised from either the loaded values or
            // the current ones.
            InitPrefs();

        }
        
        /// <summary>
        /// Applies the stored settings without going through SetCom, so ComChanged is not raised
        /// here and the result of InitSerialControlSelected is ignored. Equals is called on
        /// ComName, CameraName and MarkerUri, so a null in any of them throws
        /// NullReferenceException.
        /// </summary>
        public void InitPrefs()
        {
            if (!ComName.Equals(""))
            {
                ViewModelSerial.ViewModelSerialInstance.InitSerialControlSelected(ComName);
            }
            else
            {
                // With no stored port name, port discovery is started instead.
                ViewModelSerial.ViewModelSerialInstance.StartFindPort();
            }
            if (!CameraName.Equals(""))
            {
                // SetCamera both reassigns CameraName and passes the name to
                // Camera.CameraInstance.
                SetCamera(CameraName);
            }
            if (!MarkerUri.Equals("")) {
                this.OnMarkerChanged(null);
            }
            // ZoomChanged is raised every time, so subscribers pick up whatever Zoom now holds.
            this.OnZoomChanged(null);
        }
        

        /// <summary>
        /// The default argument is compared by value as a marker. Passing exactly that string saves
        /// to config.json in the app-data conf folder, and any other string is used as the full
        /// target file path. Example: SavePrefs("backup.json") writes backup.json relative to the
        /// current directory. Every exception, including from export or serialization, is caught
        /// and reported as false.
        /// </summary>
        public bool SavePrefs(string path= "SMDVISIO\\conf")
        {
            try
            {
                if (path == "SMDVISIO\\conf") {
                    if (!Directory.Exists(Path.Combine(appdataPath, "SMDVISIO\\conf")))
                    {
                        Directory.CreateDirectory(Path.Combine(appdataPath, "SMDVISIO\\conf"));
                    }
                    var cpath = Path.Combine(appdataPath, "SMDVISIO\\conf\\config.json");
                    JsonPrefs defpref = JsonPrefs.ExportFromPrefs();
                    string json = JsonConvert.SerializeObject(defpref);
                    File.WriteAllText(cpath, json);
                }
                else
                {
                    JsonPrefs defpref = JsonPrefs.ExportFromPrefs();
                    string json = JsonConvert.SerializeObject(defpref);
                    File.WriteAllText(path, json);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Thin wrapper over File.Exists, which answers false rather than throwing for a missing or
        /// invalid path.
        /// </summary>
        public bool ConfExists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// The null-conditional call makes raising the event a no-op when no handler is attached;
        /// the three methods below work the same way.
        /// </summary>
        protected virtual void OnMarkerChanged(EventArgs e)
        {
            MarkerChanged?.Invoke(this, e);
        }
        protected virtual void OnCameraChanged(EventArgs e)
        {
            CameraChanged?.Invoke(this, e);
        }
        protected virtual void OnComChanged(EventArgs e)
        {
            ComChanged?.Invoke(this, e);
        }
        protected virtual void OnZoomChanged(EventArgs e)
        {
            ZoomChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Maps a size label to a marker image path, and the label must match its case exactly. An
        /// unknown label leaves MarkerUri unchanged, yet MarkerChanged is still raised. The label
        /// is returned as given, not the path. Example: "Very Large" sets images/markerBig.png.
        /// </summary>
        public string SetMarkerUri(string markerType)
        {
            switch (markerType)
            {
                case "Small": MarkerUri = "images/markerSmall.png";
                    break;
                case "Medium": MarkerUri = "images/markerMedium.png";
                    break;
                case "Large": MarkerUri = "images/marker.png";
                    break;
                case "Very Large": MarkerUri = "images/markerBig.png";
                    break;
                case "Extra Large": MarkerUri = "images/markerXBig.png";
                    break;
            }
            this.OnMarkerChanged(null);
            return markerType;
        }
        
        /// <summary>
        /// Sets CameraName, with its notification, before asking the Camera singleton to switch.
        /// CameraChanged is not raised by this method.
        /// </summary>
        public void SetCamera(string cameraName) {
            CameraName = cameraName;
            Camera.CameraInstance.SetCamera(CameraName);
        }
       
        /// <summary>
        /// ComName changes only after InitSerialControlSelected returns true. On false the previous
        /// name is kept and no event fires.
        /// </summary>
        public bool SetCom(string comName)
        {
            if (ViewModelSerial.ViewModelSerialInstance.InitSerialControlSelected(comName))
            {
                ComName = comName;
                this.OnComChanged(null);
                return true;
            }
            return false;
        }
        /// <summary>
        /// No range check. Two signals go out: the Zoom property notification from the setter, then
        /// ZoomChanged.
        /// </summary>
        public void SetZoom(double zoom) {
            Zoom = zoom;
            this.OnZoomChanged(null);
        }
        
        /// <summary>
        /// In-memory values are reset only when config.json already exists. The file itself is
        /// overwritten in either case with a newly constructed JsonPrefs, which carries whatever
        /// values that type starts with. InitPrefs is not called, so port and camera are not
        /// re-initialised here.
        /// </summary>
        public void RestoreDefault()
        {
            if (!Directory.Exists(Path.Combine(appdataPath, "SMDVISIO\\conf")))
            {
                Directory.CreateDirectory(Path.Combine(appdataPath, "SMDVISIO\\conf"));
            }
            var path = Path.Combine(appdataPath, "SMDVISIO\\conf\\config.json");
            if (ConfExists(path))
            {
                string jsonString = File.ReadAllText(path);
                
                this.CameraName = "";
                this.ComName = "";
                this.MeasurementUnit = "mm";
                this.JogMovement = 0.1;
                this.MultiplierX = 5.335;
                this.MultiplierY = 5.335;
                this.MaxJogX = 9999.9;
                this.MaxJogY = 9999.9;
                this.MarkerUri = "images/markerXBig.png";
                // Replaces the queue object, so a reference taken earlier through GymQueue still
                // points at the old entries.
                this.GymQueue = new Queue<double[]>();
                this.Separator = " ";
                this.ShotDelay = 5;
                this.Zoom = Camera.CameraInstance.defZoom;
                // headerOrder and the step fields are written directly, bypassing any setter.
                // IsGym is not reset.
                this.headerOrder = "N,X,Y,R,V,P";
                this.OffsetZeroY = this.OffsetZeroX = 0;
                this.stepRecDown = this.stepRecUp = this.stepRecDx = this.stepRecSx = 0;
                this.HueWarningScore = this.GrayscaleWarningScore = 5000;
                this.HueErrorScore = this.GrayscaleErrorScore = 10000;
                this.AutomaticMoveOnFidRefSet = false;
                this.AutomaticallyCompareComponents = false;
                
            }
            JsonPrefs defpref = new JsonPrefs();
            string json = JsonConvert.SerializeObject(defpref);
            File.WriteAllText(path, json);
        }
        /// <summary>
        /// Applies an arbitrary JSON file in the config format much like LoadPrefs does, except
        /// that MarkerUri is not taken and InitPrefs is not called. On any exception it returns
        /// false, but properties assigned before the failure keep their new values.
        /// </summary>
        public bool ImportPrefs(string path)
        {
            try
            {
                string jsonString = File.ReadAllText(path);
                JsonPrefs prefs = JsonConvert.DeserializeObject<JsonPrefs>(jsonString);
                CameraName = prefs.CameraName;
                ComName = prefs.ComName;
                JogMovement = prefs.JogMovement;
                MultiplierX = prefs.MultiplierX;
                MultiplierY = prefs.MultiplierY;
                MaxJogX = prefs.MaxJogX;
                MaxJogY = prefs.MaxJogY;
                MeasurementUnit = prefs.MeasurementUnit;
                OffsetZeroX = prefs.OffsetZeroX;
                OffsetZeroY = prefs.OffsetZeroY;
                ShotDelay = prefs.ShotDelay;
                Zoom = prefs.Zoom;
                stepRecSx = prefs.StepRecSx;
                stepRecDx = prefs.StepRecDx;
                stepRecUp = prefs.StepRecUp;
                stepRecDown = prefs.StepRecDown;
                HueWarningScore = prefs.HueWarningScore;
                GrayscaleWarningScore = prefs.GrayscaleWarningScore;
                HueErrorScore = prefs.HueErrorScore;
                GrayscaleErrorScore = prefs.GrayscaleErrorScore;
                AutomaticMoveOnFidRefSet = prefs.AutomaticMoveOnFidRefSet;
                AutomaticallyCompareComponents = prefs.AutomaticallyCompareComponents;
                // Appends to the current queue, as LoadPrefs does.
                if (prefs.GymQueue != null)
                {
                    foreach (var item in prefs.GymQueue)
                    {
                        GymQueue.Enqueue(item);
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same label-to-path table as SetMarkerUri but without side effects, so the two must be
        /// kept in step. An unknown label yields an empty string, and InitPrefs treats an empty
        /// MarkerUri as no marker.
        /// </summary>
        public string GetMarkerUri(string marker)
        {
            switch (marker)
            {
                case "Small":
                    {
                        return "images/markerSmall.png";
                    }

                case "Medium":
                    {
                        return "images/markerMedium.png";
                    }
                case "Large":
                    {
                        return "images/marker.png";
                    }
                case "Very Large":
                    {
                        return "images/markerBig.png";
                    }
                case "Extra Large":
                    {
                        return "images/markerXBig.png";
                    }
                default:
                    return "";
            }
            
        }
    }
}

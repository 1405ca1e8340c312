using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Threading;
using System.Windows;

namespace Visio
{
    /// <summary>
    /// The serial link to the XY table, with the fiducial and zero references of the loaded board.
    /// </summary>
    public class ViewModelSerial : BaseINPC
    {
        private static ViewModelSerial viewModelSerial;
        private SerialPort port;
        private string errorMessage;
        private string com;

        public static ViewModelSerial ViewModelSerialInstance
        {
            get
            {
                if (viewModelSerial == null)
                {
                    viewModelSerial = new ViewModelSerial();
                }
                return viewModelSerial;
            }
        }

        /// <summary>
        /// The status text.
        /// </summary>
        public string ErrorMessage { get => errorMessage; set { errorMessage = value; NotifyPropertyChanged("ErrorMessage"); } }

        /// <summary>
        /// Name of the open port, null while none is open.
        /// </summary>
        public string Com { get => com; set { com = value; NotifyPropertyChanged("Com"); } }

        public bool IsAutoUpdating { get; set; }
        public double FidX { get; set; }
        public double FidY { get; set; }
        public double ZeroX { get; set; }
        public double ZeroY { get; set; }
        public bool FidSet { get; set; }
        public bool ZeroSet { get; set; }
        public List<double> FiducialsX { get; set; }
        public List<double> FiducialsY { get; set; }
        public List<double> ZeroesX { get; set; }
        public List<double> ZeroesY { get; set; }
        public Size BoardSize { get; set; }

        /// <summary>
        /// One zero at the origin, so a project saved before any reference is set reopens.
        /// </summary>
        private ViewModelSerial()
        {
            ZeroesX = new List<double> { 0 };
            ZeroesY = new List<double> { 0 };
        }

        /// <summary>
        /// Opens the named port in place of the current one. On failure the current port stays.
        /// </summary>
        public bool InitSerialControlSelected(string portName)
        {
            try
            {
                SerialPort newPort = new SerialPort(portName, 115200) { NewLine = "\n" };
                newPort.Open();
                port?.Close();
                port = newPort;
                Com = portName;
                ErrorMessage = "Connected to " + portName;
                return true;
            }
            catch (Exception e)
            {
                ErrorMessage = "Could not open " + portName + ": " + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Opens the first of the machine's ports that opens.
        /// </summary>
        public void StartFindPort()
        {
            foreach (string name in SerialPort.GetPortNames())
            {
                if (InitSerialControlSelected(name))
                    return;
            }
            ErrorMessage = "No serial port found";
        }

        /// <summary>
        /// Moves the table through the queued positions in turn, one G0 line each and ShotDelay ms
        /// apart, on a worker thread until Prefs.IsGym is cleared.
        /// </summary>
        public void Gym()
        {
            Prefs prefs = Prefs.PrefsInstance;
            prefs.IsGym = true;
            new Thread(() =>
            {
                try
                {
                    while (prefs.IsGym && prefs.GymQueue.Count > 0)
                    {
                        double[] position = prefs.GymQueue.Dequeue();
                        prefs.GymQueue.Enqueue(position);
                        port.WriteLine(string.Format(CultureInfo.InvariantCulture, "G0 X{0} Y{1}", position[0], position[1]));
                        Thread.Sleep(prefs.ShotDelay);
                    }
                }
                catch (Exception e)
                {
                    ErrorMessage = "Gym stopped: " + e.Message;
                }
                prefs.IsGym = false;
            }) { IsBackground = true }.Start();
        }
    }
}

// Stand-in for WPFMediaKit and DirectShowLib (not served by NuGet here). A camera is a device, so
// this is a plain stand-in: the capture element is an empty WPF element that the program can lay
// out and render, and the device list holds one stand-in device.
using System.Windows.Controls;
using System.Windows.Media;
using DirectShowLib;

namespace DirectShowLib
{
    public class DsDevice
    {
        internal DsDevice(string name) { Name = name; }

        public string Name { get; }
    }
}

namespace WPFMediaKit.DirectShow.Controls
{
    public static class MultimediaUtil
    {
        public static DsDevice[] VideoInputDevices { get; } = { new DsDevice("Stand-in camera") };
    }

    public class VideoCaptureElement : Border
    {
        public VideoCaptureElement() { Background = Brushes.Black; }

        /// <summary>The device shown; the stand-in shows its name on the black frame.</summary>
        public DsDevice VideoCaptureDevice
        {
            get => device;
            set { device = value; Child = new TextBlock { Text = value?.Name, Foreground = Brushes.White }; }
        }
        DsDevice device;
    }
}

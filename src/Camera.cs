/*
 * Holds the selected DirectShow capture device and the WPF element that shows its video. It also
 * saves snapshots of that element as PNG files. A shared instance is created on first access
 * through CameraInstance. SetCamera picks the device by name, and TakePicture writes the current
 * frame into a folder on the desktop.
 */
using DirectShowLib;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Media.Imaging;
using WPFMediaKit.DirectShow.Controls;
using System.Windows;

namespace Visio
{
    public class Camera : BaseINPC
    {
        private static Camera camera;
        /// <summary>
        /// The instance is created lazily on first access. The constructor is public, so other code
        /// can still make separate instances.
        /// </summary>
        public static Camera CameraInstance
        {
            get
            {
                if (camera == null)
                {
                    camera = new Camera();
                }
                return camera;
            }
        }
        public VideoCaptureElement Stream { get; set; }
        public DsDevice Device { get; set; }

        private string manualPicturesFolder;

        public double defZoom = 1;
        public Camera()
        {
            Stream = new VideoCaptureElement();
            manualPicturesFolder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\SMDVISIO_Pictures\\";
        }

        /// <summary>
        /// Compares against every video input device. If several share the name, the last match
        /// wins. No match leaves Device unchanged.
        /// </summary>
        public void SetCamera(string name)
        {
            foreach (DsDevice d in MultimediaUtil.VideoInputDevices)
            {
                if (d.Name == name)
                {
                    Device = d;
                    NotifyPropertyChanged("Device");
                }
            }
        }

        /// <summary>
        /// The file name comes from the component's timestamped string plus ".png". The folder is
        /// created on first use.
        /// </summary>
        public void TakePicture(Component selectedComponent)
        {
            if (!Directory.Exists(manualPicturesFolder)) createManualPicturesFolder();
            string filename = manualPicturesFolder + selectedComponent.ToTimestampedString() + ".png";
            saveManualPicture(filename);
        }
        private void createManualPicturesFolder()
        {
            DirectoryInfo directoryInfo = Directory.CreateDirectory(manualPicturesFolder);
            // Leaves only the Directory attribute, so the folder is visible.
            directoryInfo.Attributes = FileAttributes.Directory;
        }

        private void saveManualPicture(string filename)
        {
            // Renders the element at 150 DPI instead of WPF's 96 units per inch, so a
            // 640-unit-wide view becomes 1000 pixels. FileMode.Create overwrites an existing file
            // of the same name.
            RenderTargetBitmap img = new RenderTargetBitmap((int)(Stream.ActualWidth / 96 * 150), (int)(Stream.ActualHeight / 96 * 150), 150, 150, System.Windows.Media.PixelFormats.Default);
            img.Render(Stream);
            BitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(img));
            using (var fileStream = new FileStream(filename, FileMode.Create))
            {
                encoder.Save(fileStream);
            }
        }
    }
}

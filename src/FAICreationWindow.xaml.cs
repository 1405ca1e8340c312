/*
 * Lets the user mark reference points on a photo of a board, then cuts one small image per
 * component out of the full-resolution photo. Window_Loaded draws the photo into a DrawingGroup
 * scaled to the border's height. A toggle button arms a point, and the next left-button release on
 * the image stores the click in display coordinates, saves the photo's displayed size and draws a
 * marker. btCreateFai_Click rescales the zero, lower and upper points to bitmap pixels and derives
 * pixels per board unit. It then maps each Component's XCoord/YCoord to pixels, saves a 130-pixel
 * square crop into a new hidden timestamp folder and stores that path in ImageUri. Zoom and drag
 * only change the image's render transforms.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WPFMediaKit.DirectShow.Controls;
using Point = System.Windows.Point;
using Size = System.Windows.Size;


namespace Visio
{
    /// <summary>
    /// Logica di interazione per FAICreationWindow.xaml
    /// </summary>
    public partial class FAICreationWindow : Window, INotifyPropertyChanged
    {

        #region ViewModel 

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Used only to show the exception message when btCreateFai_Click fails.
        /// </summary>
        private ToastViewModel toast;

        private ObservableCollection<Component> components;
        /// <summary>
        /// Holds the caller's collection itself, so ImageUri values written during FAI creation are
        /// visible to the caller.
        /// </summary>
        public ObservableCollection<Component> Components
        {
            get { return components; }
            set
            {
                components = value;
                NotifyPropertyChanged("Components");
            }
        }

        protected void NotifyPropertyChanged(string propName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }


        /// <summary>
        /// These flags raise PropertyChanged so the window's bindings can follow them;
        /// IsZeroPositionSet, IsLowerPositionSet and IsUpperPositionSet become true in
        /// boardImage_MouseLeftButtonUp and nothing here sets them back to false.
        /// </summary>
        public bool IsFidPositionSet
        {
            get { return isFidPositionSet; }
            set
            {
                isFidPositionSet = value;
                NotifyPropertyChanged("IsFidPositionSet");
            }
        }
        public bool IsSettingFidPosition
        {
            get { return isSettingFidPosition; }
            set
            {
                isSettingFidPosition = value;
                NotifyPropertyChanged("IsSettingFidPosition");
            }
        }

        public bool IsZeroPositionSet
        {
            get { return isZeroPositionSet; }
            set
            {
                isZeroPositionSet = value;
                NotifyPropertyChanged("IsZeroPositionSet");
            }
        }
        public bool IsSettingZeroPosition
        {
            get { return isSettingZeroPosition; }
            set
            {
                isSettingZeroPosition = value;
                NotifyPropertyChanged("IsSettingZeroPosition");
            }
        }

        public bool IsLowerPositionSet
        {
            get { return isLowerPositionSet; }
            set
            {
                isLowerPositionSet = value;
                NotifyPropertyChanged("IsLowerPositionSet");
            }
        }

        public bool IsUpperPositionSet
        {
            get { return isUpperPositionSet; }
            set
            {
                isUpperPositionSet = value;
                NotifyPropertyChanged("IsUpperPositionSet");
            }
        }


        public bool IsSettingLowerPosition
        {
            get { return isSettingLowerPosition; }
            set
            {
                isSettingLowerPosition = value;
                NotifyPropertyChanged("IsSettingLowerPosition");
            }
        }

        public bool IsSettingUpperPosition
        {
            get { return isSettingUpperPosition; }
            set
            {
                isSettingUpperPosition = value;
                NotifyPropertyChanged("IsSettingUpperPosition");
            }
        }


        #endregion

        /// <summary>
        /// Pan start is the mouse position in border coordinates; pan origin is the
        /// TranslateTransform offset at that moment.
        /// </summary>
        private Point panStartBoardImage, panOriginBoardImage, panStartCanvas, panOriginCanvas;

        private string originalBoardImagePath;

        /// <summary>
        /// Stored in boardImage display coordinates when clicked; btCreateFai_Click overwrites the
        /// zero, lower and upper points with bitmap-pixel values.
        /// </summary>
        private Point zeroRefPosition, fidRefPosition, lowerPosition, upperPosition;

        /// <summary>
        /// The photo's displayed size when each point was clicked, the "previous size" that
        /// recalcPositions scales from.
        /// </summary>
        private Size imageSizeForFidPosition, imageSizeForZeroPosition, imageSizeForLowerPosition, imageSizeForUpperPosition;

        bool isFidPositionSet = false;
        bool isZeroPositionSet = false;
        bool isLowerPositionSet = false;
        bool isUpperPositionSet = false;

        bool isSettingFidPosition;
        bool isSettingZeroPosition;
        bool isSettingLowerPosition;
        bool isSettingUpperPosition;

        /// <summary>
        /// Bitmap pixels per board unit; the Y factor is negated because bitmap Y grows downward
        /// while board Y is taken to grow upward.
        /// </summary>
        double ptpRatio;
        double ptpRatioX;
        double ptpRatioY;
        string pictureDir;
        /// <summary>
        /// Physical board size in the same units as Component.XCoord/YCoord; only Width is used, by
        /// calcPtpRatio.
        /// </summary>
        Size boardSize;

        DrawingGroup boardImageDrawingGroup;

        ImageDrawing background, markerZero, markerLowerLeftCorner, markerUpperRightCorner;

        public FAICreationWindow(string imagePath, ObservableCollection<Component> observableCollection, Size boardSize)
        {

            InitializeComponent();
            toast = new ToastViewModel();

            boardImageDrawingGroup = new DrawingGroup();

            Components = observableCollection;
            originalBoardImagePath = imagePath;
            IsFidPositionSet = false;
            IsSettingFidPosition = false;
            IsZeroPositionSet = false;
            IsSettingZeroPosition = false;
            IsLowerPositionSet = false;
            IsSettingLowerPosition = false;
            IsUpperPositionSet = false;
            IsSettingUpperPosition = false;
            this.boardSize = boardSize;

            // Crops go into a folder named after the creation time, next to the file
            // ViewModelFile.ViewModelFileInstance points at; the name is fixed here, not when the
            // FAI is created.
            this.pictureDir = Path.Combine(Path.GetDirectoryName(ViewModelFile.ViewModelFileInstance.FileName), getCurrentTimestamp());

            this.DataContext = this;
        }

        #region aux methods

        /// <summary>
        /// Local time to the second, so two windows opened within the same second get the same
        /// folder name, which setupFolder then refuses.
        /// </summary>
        public string getCurrentTimestamp()
        {

            DateTime dt = DateTime.Now;
            // Fields are zero-padded, so two different times never give the same name.
            string currentTimestamp = dt.ToString("yyyyMMddHHmmss");
            return currentTimestamp;
        }
        #endregion


        #region window load/close methods

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            BitmapImage boardImageAfterResize = new BitmapImage(new Uri(originalBoardImagePath));
            background = new ImageDrawing();
            // Keeps the aspect ratio while fitting the border's height, e.g. a 4000x3000 photo in
            // a 600-high border is drawn 800x600.
            double adjustWidth = boardImageAfterResize.Width * border.ActualHeight / boardImageAfterResize.Height;
            background.Rect = new Rect(0, 0, adjustWidth, border.ActualHeight);

            background.ImageSource = boardImageAfterResize;
            boardImageDrawingGroup.Children.Add(background);

            DrawingImage boardImageTemp = new DrawingImage(boardImageDrawingGroup);

            // With Stretch.None the image shows the drawing at its own size, so click coordinates
            // on boardImage are photo display coordinates.
            boardImage.Stretch = Stretch.None;

            boardImage.Source = boardImageTemp;
        }

        private void btSelectFidPosition_Click(object sender, RoutedEventArgs e)
        {
            if (IsSettingFidPosition == false)
            {
                IsSettingFidPosition = true;
            }
            else
            {
                IsSettingFidPosition = false;
            }
        }


        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing without a successful creation, e.g. with the title bar, leaves ShowDialog
            // returning false instead of null.
            if (!DialogResult.GetValueOrDefault())
            {
                DialogResult = false;
            }
        }

        #endregion

        #region Board Image static methods

        private void boardImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            double x = e.GetPosition(boardImage).X;
            double y = e.GetPosition(boardImage).Y;

            // Ends the capture taken in MouseLeftButtonDown for panning, so a drag also ends here
            // and, if a point is armed, records where the button is released.
            boardImage.ReleaseMouseCapture();

            // The three checks are independent: if several points are armed, one release sets all
            // of them to the same spot.
            if (IsSettingLowerPosition)
            {
                lowerPosition = new System.Windows.Point(x, y);
                // The photo's displayed size is kept so recalcPositions can map the point to bitmap
                // pixels; the image itself grows when a marker overhangs the photo's edge.
                imageSizeForLowerPosition = background.Rect.Size;

                IsSettingLowerPosition = false;
                IsLowerPositionSet = true;


                //ADD MARKER 


                BitmapImage bi = new BitmapImage(new Uri("pack://application:,,,/images/markerFAI_llc.png", UriKind.Absolute));

                // Centres the marker on the click but clamps it at 0, so the group's bounds keep
                // starting at the photo's top-left and later clicks still line up with the photo.
                double rectX = (x - bi.Width / 2) < 0 ? 0 : (x - bi.Width / 2);
                double rectY = (y - bi.Height / 2) < 0 ? 0 : (y - bi.Height / 2);

                // Removing the previous marker means picking the point again leaves a single
                // marker.
                boardImageDrawingGroup.Children.Remove(markerLowerLeftCorner);
                markerLowerLeftCorner = new ImageDrawing();

                markerLowerLeftCorner.Rect = new Rect(rectX, rectY, bi.Width, bi.Height);
                markerLowerLeftCorner.ImageSource = bi;

                boardImageDrawingGroup.Children.Add(markerLowerLeftCorner);

                DrawingImage boardImageTemp = new DrawingImage(boardImageDrawingGroup);

                boardImage.Stretch = Stretch.None;

                boardImage.Source = boardImageTemp;



            }

            // Same steps as the lower corner, with the upper-corner marker image.
            if (IsSettingUpperPosition)
            {
                upperPosition = new System.Windows.Point(x, y);
                imageSizeForUpperPosition = background.Rect.Size;

                IsSettingUpperPosition = false;
                IsUpperPositionSet = true;


                //ADD MARKER 
                boardImageDrawingGroup.Children.Remove(markerUpperRightCorner);

                BitmapImage bi = new BitmapImage(new Uri("pack://application:,,,/images/markerFAI_upc.png", UriKind.Absolute));

                double rectX = (x - bi.Width / 2) < 0 ? 0 : (x - bi.Width / 2);
                double rectY = (y - bi.Height / 2) < 0 ? 0 : (y - bi.Height / 2);

                markerUpperRightCorner = new ImageDrawing();

                markerUpperRightCorner.Rect = new Rect(rectX, rectY, bi.Width, bi.Height);
                markerUpperRightCorner.ImageSource = bi;

                boardImageDrawingGroup.Children.Add(markerUpperRightCorner);

                DrawingImage boardImageTemp = new DrawingImage(boardImageDrawingGroup);

                boardImage.Stretch = Stretch.None;

                boardImage.Source = boardImageTemp;



            }

            // Same steps again for the zero reference, drawn with the fiducial marker image.
            if (isSettingZeroPosition)
            {
                zeroRefPosition = new System.Windows.Point(x, y);
                imageSizeForZeroPosition = background.Rect.Size;


                IsSettingZeroPosition = false;
                IsZeroPositionSet = true;

                //ADD MARKER 

                boardImageDrawingGroup.Children.Remove(markerZero);

                BitmapImage bi = new BitmapImage(new Uri("pack://application:,,,/images/markerFAI_fid.png", UriKind.Absolute));

                double rectX = (x - bi.Width / 2) < 0 ? 0 : (x - bi.Width / 2);
                double rectY = (y - bi.Height / 2) < 0 ? 0 : (y - bi.Height / 2);

                markerZero = new ImageDrawing();

                markerZero.Rect = new Rect(rectX, rectY, bi.Width, bi.Height);
                markerZero.ImageSource = bi;

                boardImageDrawingGroup.Children.Add(markerZero);

                DrawingImage boardImageTemp = new DrawingImage(boardImageDrawingGroup);

                boardImage.Stretch = Stretch.None;

                boardImage.Source = boardImageTemp;

            }

        }
        #endregion

        #region Create FAI

        private void btSelectZeroPoint_Click(object sender, RoutedEventArgs e)
        {
            if (!isSettingZeroPosition)
            {
                IsSettingZeroPosition = true;

            }
            else
            {
                IsSettingZeroPosition = false;
            }
        }

        private void btCreateFai_Click(object sender, RoutedEventArgs e)
        {
            Bitmap boardImageNoFai = null;
            try
            {
                // Crops are cut from the file on disk at full resolution, not from the scaled
                // display.
                boardImageNoFai = new Bitmap(originalBoardImagePath);
                // Changes only the DPI metadata, not the pixel count used below.
                boardImageNoFai.SetResolution(300, 300);

                Size currentImageSize = new Size(boardImageNoFai.Width, boardImageNoFai.Height);
                // Display points become bitmap pixels, e.g. a click at (200,150) on an 800x600
                // display of a 4000x3000 photo becomes (1000,750).
                recalcPositions(ref zeroRefPosition, imageSizeForZeroPosition, currentImageSize);
                recalcPositions(ref lowerPosition, imageSizeForLowerPosition, currentImageSize);
                recalcPositions(ref upperPosition, imageSizeForUpperPosition, currentImageSize);

                calcPtpRatio();
                // Throws if the folder already exists, sending control to the catch block before
                // any crop is written.
                setupFolder();
                for (int i = 0; i < components.Count; i++)
                {

                    System.Drawing.Point component = getPixelPosition(components.ElementAt(i)); //Pixel coords for the component being iterated.

                    // A 130x130 square centred on the component's pixel position.
                    Rectangle cropped = new Rectangle(component.X - 65, component.Y - 65, 130, 130);

                    Bitmap cropBitmap = new Bitmap(cropped.Width, cropped.Height);
                    cropBitmap.SetResolution(300, 300);
                    using (Graphics g = Graphics.FromImage(cropBitmap))
                    {
                        g.DrawImage(boardImageNoFai, new Rectangle(0, 0, cropBitmap.Width, cropBitmap.Height), cropped, GraphicsUnit.Pixel);
                        // The file name comes from the component Name, so two components with the
                        // same Name share one path.
                        cropBitmap.Save(Path.Combine(pictureDir, components.ElementAt(i).Name + ".jpeg"));

                        components.ElementAt(i).ImageUri = Path.Combine(pictureDir, components.ElementAt(i).Name + ".jpeg");

                    }
                    cropBitmap.Dispose();

                }

                // Setting DialogResult closes the window with ShowDialog returning true.
                DialogResult = true;

            }
            catch (Exception error)
            {
                toast.ShowError(error.Message);
                // Files saved and ImageUri values set before the failure stay as they are.
                DialogResult = false;
            }
            finally
            {
                boardImageNoFai?.Dispose();
            }

        }

        private void setupFolder()
        {
            if (!Directory.Exists(pictureDir))
            {
                DirectoryInfo di = Directory.CreateDirectory(pictureDir);
                // The new folder is hidden and its path is handed to
                // TempFileManager.AggiungiCartella.
                di.Attributes = FileAttributes.Hidden | FileAttributes.Directory;
                TempFileManager.AggiungiCartella(pictureDir);

            }
            else
            {
                throw new Exception("Can't save because a file with this name already exists!");
            }
        }

        private System.Drawing.Point getPixelPosition(Component c)
        {
            // Offsets from the zero point, e.g. zero (1000,2500), ratio 20 and component (10,5)
            // give (1200,2400); the int cast truncates.
            return new System.Drawing.Point((int)(zeroRefPosition.X + c.XCoord * ptpRatioX), (int)(zeroRefPosition.Y + c.YCoord * ptpRatioY));
        }

        private void calcPtpRatio()
        {
            // Only the horizontal gap is used, e.g. lower X 1000, upper X 3000 and board width 100
            // give 20 pixels per unit for both axes.
            ptpRatio = Math.Abs(lowerPosition.X - upperPosition.X) / boardSize.Width;
            ptpRatioX = ptpRatio;
            ptpRatioY = -ptpRatio;

        }

        #endregion

        #region boardimage zoom

        private void btZoomPlus_Click(object sender, RoutedEventArgs e)
        {

            // Uses the last ScaleTransform in the image's TransformGroup; each click adds 0.2 with
            // no upper limit.
            ScaleTransform scaleTransform = (ScaleTransform)((TransformGroup)boardImage.RenderTransform).Children.Last(tr => tr is ScaleTransform);
            double adder = 0.2;
            scaleTransform.ScaleX += adder;
            scaleTransform.ScaleY += adder;
        }

        private void btSelectLower_Click(object sender, RoutedEventArgs e)
        {
            if (IsSettingLowerPosition == false)
            {
                IsSettingLowerPosition = true;
            }
            else
            {
                IsSettingLowerPosition = false;
            }
        }

        private void btSelectUpper_Click(object sender, RoutedEventArgs e)
        {
            if (IsSettingUpperPosition == false)
            {
                IsSettingUpperPosition = true;
            }
            else
            {
                IsSettingUpperPosition = false;
            }
        }

        private void btZoomMinus_Click(object sender, RoutedEventArgs e)
        {

            ScaleTransform scaleTransform = (ScaleTransform)((TransformGroup)boardImage.RenderTransform).Children.Last(tr => tr is ScaleTransform);
            double adder = -0.2;

            // Stops once the scale is 1 or less, so zooming out never goes much below the original
            // size.
            if (scaleTransform.ScaleX <= 1)
                return;

            scaleTransform.ScaleX += adder;
            scaleTransform.ScaleY += adder;
        }

        private void boardImage_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScaleTransform scaleTransform = (ScaleTransform)((TransformGroup)boardImage.RenderTransform).Children.Last(tr => tr is ScaleTransform);
            // Only the sign of Delta matters: each wheel notch step changes the scale by 0.2
            // regardless of its size.
            double adder = e.Delta > 0 ? 0.2 : -0.2;
            if (adder < 0 && scaleTransform.ScaleX <= 1)
                return;

            scaleTransform.ScaleX += adder;
            scaleTransform.ScaleY += adder;
        }

        /// <summary>
        /// Scales a point in place from one image size to another, axis by axis.
        /// </summary>
        private void recalcPositions(ref Point position, Size previousSize, Size newSize)
        {
            position.X = position.X * newSize.Width / previousSize.Width;
            position.Y = position.Y * newSize.Height / previousSize.Height;
        }
        #endregion

        #region boardimage drag

        private void boardImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            boardImage.CaptureMouse();
            // Uses the first TranslateTransform in the group and remembers its offset as the pan
            // origin.
            var tt = (TranslateTransform)((TransformGroup)boardImage.RenderTransform).Children.First(tr => tr is TranslateTransform);
            // Measured in border coordinates, which do not move while the image is translated.
            panStartBoardImage = e.GetPosition(border);
            panOriginBoardImage = new Point(tt.X, tt.Y);

        }



        /// <summary>
        /// Same toggle of IsSettingFidPosition as btSelectFidPosition_Click.
        /// </summary>
        private void btSelectFiducialPoint_Click(object sender, RoutedEventArgs e)
        {
            if (IsSettingFidPosition == false)
            {
                IsSettingFidPosition = true;
            }
            else
            {
                IsSettingFidPosition = false;
            }
        }
        private void boardImage_MouseMove(object sender, MouseEventArgs e)
        {

            if (boardImage.IsMouseCaptured)
            {

                var tt = (TranslateTransform)((TransformGroup)boardImage.RenderTransform).Children.First(tr => tr is TranslateTransform);
                // Offset of the mouse from where the drag started, e.g. start (100,100) and now
                // (130,90) give v (-30,10), so the image moves 30 right and 10 up from its origin.
                Vector v = panStartBoardImage - e.GetPosition(border);
                tt.X = panOriginBoardImage.X - v.X;
                tt.Y = panOriginBoardImage.Y - v.Y;
            }


        }



        #endregion
    }

}

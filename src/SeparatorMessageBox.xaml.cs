/*
 * Runs a WPF dialog that collects settings for reading a coordinate file: the column separator,
 * column order, lines to skip, axis inversion, units, board counts, the origin corner, and
 * optionally a source image with a board size. The constructor copies the stored values from
 * ProjectHandling.SetupInfo into the controls. Ok_Click copies them back through
 * UpdateSessionSetupInfo, checks the image options, and pushes separator, header order, units and
 * inversion into Prefs.PrefsInstance and ViewModelFile.ViewModelFileInstance before saving
 * SetupInfo. Several properties raise PropertyChanged, and the window is its own DataContext so
 * the XAML can bind to them.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace Visio
{
    /// <summary>
    /// Interaction logic for SeparatorMessageBox.xaml
    /// </summary>
    public partial class SeparatorMessageBox : Window, INotifyPropertyChanged
    {

        /// <summary>
        /// Shows the warnings Ok_Click raises when image-based creation lacks a file or a board
        /// size.
        /// </summary>
        private ToastViewModel toast;
        private string order;
        private bool multipleBoards;
        private bool isTypeRpt;
        /// <summary>
        /// Changed only by the cbRepCreate Checked and Unchecked handlers, and read by Ok_Click to
        /// decide whether an image file and board size are required.
        /// </summary>
        private bool createRptFromImage;
        private bool excludeRpt;
        /// <summary>
        /// Holds the full path of the chosen image, while tbImageFileName shows only its file name.
        /// </summary>
        private string imageFileName;
        private System.Windows.Size boardSize;
        /// <summary>
        /// Written by SetFidRefPosition from the four corner radio buttons, and only on the non-Rpt
        /// branch of Ok_Click.
        /// </summary>
        private Enums.FidRefPosition position;
        private string faiFiducialName;
        private int skipLines;

        public Prefs Preferences { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(String propName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }
        public string Order
        {
            get { return order; }
            set
            {
                order = value;
                NotifyPropertyChanged("Order");
            }
        }
        public bool MultipleBoards
        {
            get { return multipleBoards; }
            set
            {
                multipleBoards = value;
                NotifyPropertyChanged("MultipleBoards");
            }
        }
        /// <summary>
        /// Reads straight from the text box, so empty or non-numeric text makes Convert.ToInt32
        /// throw; UpdateSessionSetupInfo instead falls back to 1 for the same text.
        /// </summary>
        public int NumBoardsX
        {
            get { return Convert.ToInt32(nBoardsX.Text); }
            set { nBoardsX.Text = value.ToString(); }
        }
        public int NumBoardsY
        {
            get { return Convert.ToInt32(nBoardsY.Text); }
            set { nBoardsY.Text = value.ToString(); }
        }
        public bool IsTypeRpt
        {
            get { return isTypeRpt; }
            set
            {
                isTypeRpt = value;
                NotifyPropertyChanged("IsTypeRpt");
            }
        }
        public bool ExcludeRpt
        {
            get { return excludeRpt; }
            set
            {
                excludeRpt = value;
                NotifyPropertyChanged("ExcludeRpt");
            }
        }
        /// <summary>
        /// Unlike Order or SkipLines, this and the next four properties raise no PropertyChanged,
        /// so bindings do not see later changes to them.
        /// </summary>
        public string ImageFileName
        {
            get {
                return imageFileName;
            }
            set
            {
                imageFileName = value;
            }
        }
        public bool CreateRptFromImage
        {
            get
            {
                return createRptFromImage;
            }
            set
            {
                createRptFromImage = value;
            }
        }
        /// <summary>
        /// Ok_Click sets the backing field, so callers read the parsed width and height after the
        /// dialog closes with OK.
        /// </summary>
        public Size BoardSize
        {
            get
            {
                return boardSize;
            }
            set
            {
                boardSize = value;
            }
        }
        public Enums.FidRefPosition BoardFidRefPosition
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
            }
        }
        public string FaiFiducialName
        {
            get
            {
                return faiFiducialName;
            }
            set
            {
                faiFiducialName = value;
            }
        }

        public int SkipLines
        {
            get => skipLines;
            set 
            { 
                skipLines = value;
                NotifyPropertyChanged("SkipLines");
            }
        }

        /// <summary>
        /// hideRptOption goes into ExcludeRpt, which the XAML can bind to through PropertyChanged.
        /// </summary>
        public SeparatorMessageBox(bool hideRptOption = false)
        {
            InitializeComponent();
            ExcludeRpt = hideRptOption;

            // Each Load method and assignment below copies one stored SetupInfo value into its
            // control, so the dialog reopens with the previous choices.
            LoadSeparator();
            IsTypeRpt = Visio.ProjectHandling.SetupInfo.OpenFileFilter == ProjectHandling.FileFilter.Rpt;
            Order = Visio.ProjectHandling.SetupInfo.Order;
            SkipLines = Visio.ProjectHandling.SetupInfo.SkipLines;
            InvertX.IsChecked = Visio.ProjectHandling.SetupInfo.InvertX;
            InvertY.IsChecked = Visio.ProjectHandling.SetupInfo.InvertY;
            LoadMeasurementUnits();
            nBoardsX.Text = Convert.ToString(Visio.ProjectHandling.SetupInfo.BoardNumberX);
            nBoardsY.Text = Convert.ToString(Visio.ProjectHandling.SetupInfo.BoardNumberY);
            // The two radios follow the product of the stored counts: 2 by 3 gives 6 and checks
            // smYes, 1 by 1 gives 1 and checks smNo, and a count of 0 gives 0 and leaves both
            // unchecked.
            smYes.IsChecked = Visio.ProjectHandling.SetupInfo.BoardNumberX * Visio.ProjectHandling.SetupInfo.BoardNumberY > 1;
            smNo.IsChecked = Visio.ProjectHandling.SetupInfo.BoardNumberX * Visio.ProjectHandling.SetupInfo.BoardNumberY == 1;
            cbRepCreate.IsChecked = Visio.ProjectHandling.SetupInfo.CreateFAIFromImage;

            //Board settings from App settings
            tbBoardWidth.Text = Convert.ToString(Visio.ProjectHandling.SetupInfo.BoardWidth);
            tbBoardHeight.Text = Convert.ToString(Visio.ProjectHandling.SetupInfo.BoardHeight);
            // The full path goes into the property, and only the file name is displayed.
            ImageFileName = Visio.ProjectHandling.SetupInfo.ImageFilename;
            tbImageFileName.Text = System.IO.Path.GetFileName(Visio.ProjectHandling.SetupInfo.ImageFilename);
            LoadCadOriginPosition();

            toast = new ToastViewModel();

            Preferences = Prefs.PrefsInstance;
            // The Closing handler turns a null DialogResult into false, so ShowDialog reports
            // anything other than OK as false.
            Closing += SeparatorMessageBox_Closing;

            // Binding paths in the XAML resolve against this window's own properties.
            DataContext = this;
        }

        /// <summary>
        /// Load last saved position of CAD file
        /// </summary>
        private void LoadCadOriginPosition()
        {
            // A stored value that matches none of the four cases leaves every corner radio
            // unchecked.
            switch(Visio.ProjectHandling.SetupInfo.BoardOriginPosition)
            {
                case ProjectHandling.CadOriginPosition.BottomLeft:
                    BottomLeft.IsChecked = true;
                    break;
                case ProjectHandling.CadOriginPosition.BottomRight:
                    BottomRight.IsChecked = true;
                    break;
                case ProjectHandling.CadOriginPosition.TopLeft:
                    TopLeft.IsChecked = true;
                    break;
                case ProjectHandling.CadOriginPosition.TopRight:
                    TopRight.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Load last saved measurement units from file
        /// </summary>
        private void LoadMeasurementUnits()
        {
            // Writes the unit string into Prefs.PrefsInstance as well as checking the radio, so
            // Prefs matches the stored unit before the user changes anything.
            if (Visio.ProjectHandling.SetupInfo.BoardMeasurementUnits == ProjectHandling.MeasurementUnits.Millimeters)
            {
                mmRadio.IsChecked = true;
                Prefs.PrefsInstance.MeasurementUnit = "mm";
            }
            else
            {
                milsRadio.IsChecked = true;
                Prefs.PrefsInstance.MeasurementUnit = "mils";
            }

        }

        /// <summary>
        /// Load last saved delimeter from file
        /// </summary>
        private void LoadSeparator()
        {
            // Anything other than a single space or a tab, including an empty string, is treated
            // as a custom separator and shown in AltroText.
            if (Visio.ProjectHandling.SetupInfo.Separator == " ")
            {
                Space.IsChecked = true;
            }
            else if (Visio.ProjectHandling.SetupInfo.Separator == "\t")
            {
                Tab.IsChecked = true;
            }
            else
            {
                Altro.IsChecked = true;
                AltroText.Text = Visio.ProjectHandling.SetupInfo.Separator;
            }
        }
        

        private void SeparatorMessageBox_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // se DialogResult è true vuol dire che ho premuto ok e quindi non faccio nulla
            if (DialogResult is true) { }
            else DialogResult = false; // altrimenti imposto DialogResult a false
        }

        #region events
        /// <summary>
        /// Validates the input, pushes the choices into the shared preference and view-model
        /// objects, then saves. Setting DialogResult closes a modal window, but the method still
        /// runs on to the Save call at its end.
        /// </summary>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Runs before validation, so SetupInfo holds the user's input in memory even when a
            // warning below stops the method.
            UpdateSessionSetupInfo();

            //If user wants to create RPT from Image file, we proceed to check wether its loaded or not
            if (createRptFromImage && imageFileName == "")
            {
                // Returning here keeps the dialog open and skips the Save call, so nothing is
                // written to disk yet.
                toast.ShowWarning("Load PDF!");
                return;
            }


            //If user cheks create FAI from Image, dialog won't close unless both Width and Height fields are written
            Int32.TryParse(tbBoardWidth.Text, out int width);
            // A failed parse leaves the out value at 0, which the check below treats as a missing
            // size.
            Int32.TryParse(tbBoardHeight.Text, out int height);

            faiFiducialName = tbFaiFiducialName.Text;

            // Example: width "120" and height "" give 120 and 0, so when createRptFromImage is set
            // the warning appears and the dialog stays open.
            if (createRptFromImage && (width == 0 || height == 0))
            {
                toast.ShowWarning("Set Board Size!");
                return;
            }

            // When image creation is off, a blank field still gets here and gives a size with that
            // side at 0.
            boardSize = new Size(width, height);

            // The view model stores inversion as a sign factor: -1 when the box is checked and 1
            // otherwise.
            if (InvertX.IsChecked == true)
            {
                ViewModelFile.ViewModelFileInstance.InvertX = -1;
            }
            else
            {
                ViewModelFile.ViewModelFileInstance.InvertX = 1;
            }


            if (InvertY.IsChecked == true)
            {
                ViewModelFile.ViewModelFileInstance.InvertY = -1;
            }
            else
            {
                ViewModelFile.ViewModelFileInstance.InvertY = 1;
            }
            // Inversion and SkipLines go to the view model on both branches below, Rpt included.
            ViewModelFile.ViewModelFileInstance.SkipLines = SkipLines;


            if (!IsTypeRpt)
            {
                // Se non è rpt controllo se l'utente ha inserito un ordine 

                string headerOrder = OrderText.Text;
                // An empty order falls back to the six-column default that the Rpt branch also
                // uses.
                if (headerOrder.Length == 0)
                {
                    headerOrder = "N,X,Y,R,V,P";
                }

                // Strips trailing commas, so "N,X,Y,," becomes "N,X,Y"; a string made only of
                // commas ends up empty.
                while (headerOrder.Length > 0 && headerOrder[headerOrder.Length - 1] == ',')
                {
                    headerOrder = headerOrder.Substring(0, headerOrder.Length - 1);
                }


                // The origin corner is mapped into BoardFidRefPosition only on this branch.
                SetFidRefPosition();
                Prefs.PrefsInstance.HeaderOrder = headerOrder;
                // These checks are independent ifs, so the last checked option wins. If none is
                // checked, DialogResult stays unset and the window stays open, though SetupInfo is
                // still saved below.
                if (Space.IsChecked == true)
                {
                    Prefs.PrefsInstance.Separator = " ";
                    DialogResult = true;
                }
                if (Tab.IsChecked == true)
                {
                    Prefs.PrefsInstance.Separator = "\t";
                    DialogResult = true;
                }
                if (Altro.IsChecked == true)
                {
                    Prefs.PrefsInstance.Separator = AltroText.Text;
                    DialogResult = true;
                }
            }
            else
            {
                // Se se RPT imposto il separatore su "|"  e l'ordine su quello standard
                Prefs.PrefsInstance.Separator = "|";
                // Rpt input ignores the separator and order the user picked for Prefs, though
                // UpdateSessionSetupInfo has already stored them in SetupInfo.
                Prefs.PrefsInstance.HeaderOrder = "N,X,Y,R,V,P";
                DialogResult = true;
            }
            // The path is relative, so it resolves against the process's current directory.
            ProjectHandling.SetupInfo.Save(@"SMDVISIO\conf");
        }

        /// <summary>
        /// Save all selected settings from SeparatorMessageBox window into current session setup
        /// </summary>
        private void UpdateSessionSetupInfo()
        {
            // Unlike Ok_Click, which needs the Altro radio checked, any state other than Space or
            // Tab takes AltroText here.
            if (Space.IsChecked == true)
            {
                ProjectHandling.SetupInfo.Separator = " ";
            }
            else if (Tab.IsChecked == true)
            {
                ProjectHandling.SetupInfo.Separator = "\t";
            }
            else
            {
                ProjectHandling.SetupInfo.Separator = AltroText.Text;
            }

            ProjectHandling.SetupInfo.OpenFileFilter = IsTypeRpt ? ProjectHandling.FileFilter.Rpt : ProjectHandling.FileFilter.All;
            ProjectHandling.SetupInfo.Order = Order;
            ProjectHandling.SetupInfo.SkipLines = SkipLines;
            ProjectHandling.SetupInfo.InvertX = InvertX.IsChecked == true;
            ProjectHandling.SetupInfo.InvertY = InvertY.IsChecked == true;
            if (mmRadio.IsChecked == true)
            {
                ProjectHandling.SetupInfo.BoardMeasurementUnits = ProjectHandling.MeasurementUnits.Millimeters;
            }
            else
            {
                ProjectHandling.SetupInfo.BoardMeasurementUnits = ProjectHandling.MeasurementUnits.Mils;
            }
            // Text that does not parse, such as "" or "x", becomes 1; for width and height below
            // it becomes 0.
            ProjectHandling.SetupInfo.BoardNumberX = int.TryParse(nBoardsX.Text, out int numBoardsX) ? numBoardsX : 1;
            ProjectHandling.SetupInfo.BoardNumberY = int.TryParse(nBoardsY.Text, out int numBoardsY) ? numBoardsY : 1;
            ProjectHandling.SetupInfo.CreateFAIFromImage = cbRepCreate.IsChecked == true;
            ProjectHandling.SetupInfo.BoardWidth = Int32.TryParse(tbBoardWidth.Text, out int width) ? width : 0;
            ProjectHandling.SetupInfo.BoardHeight = Int32.TryParse(tbBoardHeight.Text, out int height) ? height : 0;
            ProjectHandling.SetupInfo.ImageFilename = ImageFileName;

            // Independent checks: a later checked corner overwrites an earlier one, and if none is
            // checked the previous origin is kept.
            if(BottomLeft.IsChecked == true)
                ProjectHandling.SetupInfo.BoardOriginPosition = ProjectHandling.CadOriginPosition.BottomLeft;

            if (TopLeft.IsChecked == true)
                ProjectHandling.SetupInfo.BoardOriginPosition = ProjectHandling.CadOriginPosition.TopLeft;

            if (BottomRight.IsChecked == true)
                ProjectHandling.SetupInfo.BoardOriginPosition = ProjectHandling.CadOriginPosition.BottomRight;

            if (TopRight.IsChecked == true)
                ProjectHandling.SetupInfo.BoardOriginPosition = ProjectHandling.CadOriginPosition.TopRight;

        }




        /// <summary>
        /// Maps the corner radios to Enums.FidRefPosition in the order BottomLeft, BottomRight,
        /// TopRight, TopLeft. Each match overwrites the last, and no match leaves the old value.
        /// </summary>
        private void SetFidRefPosition()
        {
            bool isChecked = BottomLeft.IsChecked == true;
            if(isChecked)
            {
                BoardFidRefPosition = Enums.FidRefPosition.BottomLeft;
            }

            isChecked = BottomRight.IsChecked == true;
            if (isChecked)
            {
                BoardFidRefPosition = Enums.FidRefPosition.BottomRight;
            }

            isChecked = TopRight.IsChecked == true;
            if (isChecked)
            {
                BoardFidRefPosition = Enums.FidRefPosition.TopRight;
            }

            isChecked = TopLeft.IsChecked == true;
            if (isChecked)
            {
                BoardFidRefPosition = Enums.FidRefPosition.TopLeft;
            }

        }

        /// <summary>
        /// The custom separator box is editable only while its radio is selected.
        /// </summary>
        private void Altro_Checked(object sender, RoutedEventArgs e)
        {
            AltroText.IsEnabled = true;

        }

        private void Altro_Unchecked(object sender, RoutedEventArgs e)
        {
            AltroText.IsEnabled = false;
        }

        /// <summary>
        /// Check valid order
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private bool validOrder(string s)
        {
            // Returns true for any input, so OrderText_PreviewTextInput lets every character
            // through.
            return true;
        }
        #endregion



        #region preview_keydown
        private void OrderText_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Handled set to true would drop the typed text before it reaches the box.
            e.Handled = !validOrder(e.Text);
        }

        #endregion

        /// <summary>
        /// Keeps Prefs in step as soon as the unit radio changes, before OK is pressed.
        /// </summary>
        private void mmRadio_Checked(object sender, RoutedEventArgs e)
        {
            Prefs.PrefsInstance.MeasurementUnit = "mm";
        }

        private void milsRadio_Checked(object sender, RoutedEventArgs e)
        {
            Prefs.PrefsInstance.MeasurementUnit = "mils";
        }



        private void smYes_Checked(object sender, RoutedEventArgs e)
        {
            MultipleBoards = true;
        }

        /// <summary>
        /// Rpt input ignores the user's inversion choice in the UI, so both boxes are disabled. The
        /// null check lets this handler run before those controls exist without throwing.
        /// </summary>
        private void TypeRpt_Checked(object sender, RoutedEventArgs e)
        {
            IsTypeRpt = true;
            if (InvertX == null || InvertY == null) return;
            InvertX.IsEnabled = false;
            InvertY.IsEnabled = false;
        }

        private void AltroText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Typing a custom separator selects its radio, so the text is used without an extra
            // click.
            Altro.IsChecked = true;
        }

        private void btnLoadImage_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog();
            // The filter offers two entries, PDF alone or the listed bitmap formats.
            openFileDialog.Filter = "PDF File (.pdf)|*.pdf|Image Files(*.bmp;*.jpg;*.jpeg;*.png)|*.bmp;*.jpg;*.jpeg;*.png"; 
            // Cancelling the dialog keeps the previously chosen file.
            if (openFileDialog.ShowDialog() == true)
            {
                ImageFileName = openFileDialog.FileName;
                tbImageFileName.Text = System.IO.Path.GetFileName(ImageFileName);
            }

        }

        /// <summary>
        /// Building from an image forces a single board: smNo is checked and both count radios are
        /// locked.
        /// </summary>
        private void cbRepCreate_Checked(object sender, RoutedEventArgs e)
        {
            btnLoadImage.IsEnabled = true;
            createRptFromImage = true;
            smNo.IsChecked = true;
            smNo.IsEnabled = false;
            smYes.IsEnabled = false;

        }

        private void cbRepCreate_Unchecked(object sender, RoutedEventArgs e)
        {
            btnLoadImage.IsEnabled = false;
            createRptFromImage = false;
            smYes.IsEnabled = true;
            smNo.IsEnabled = true;
            // Clears the chosen file, so checking the box again requires a new load before OK
            // passes. smNo stays checked after unlocking.
            imageFileName = "";
            tbImageFileName.Text = "";
        }

        private void TypeOther_Checked(object sender, RoutedEventArgs e)
        {
            IsTypeRpt = false;
            if (InvertX == null || InvertY == null) return;
            InvertX.IsEnabled = true;
            InvertY.IsEnabled = true;
        }

        private void smNo_Checked(object sender, RoutedEventArgs e)
        {
            MultipleBoards = false;
            // The null checks cover a call before the count boxes exist. Otherwise a single board
            // resets both counts to 1.
            if (nBoardsX != null) nBoardsX.Text = "1";
            if (nBoardsY != null) nBoardsY.Text = "1";
        }

        private bool IsInt(string s)
        {
            // Matches one or more ASCII digits with nothing else, so "7" passes while "-", "." and
            // "" fail.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^[0-9]+$"); //regex that matches integers only
            return regex.IsMatch(s);
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Drops any typed text that is not all digits, which keeps count and size boxes free
            // of signs and decimals typed from the keyboard.
            if (!IsInt(e.Text)) e.Handled = true;
        }
    }

}

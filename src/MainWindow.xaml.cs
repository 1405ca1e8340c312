/*
 * Drives the main window: its commands open placement or RPT files and projects, save and export
 * them through the shared ViewModelFile and an AutoUpdateProject, compare two placement files,
 * take pictures and set the zoom. Window_Loaded must run before any command, since it creates the
 * toast view model, the Infos and the project that the handlers use. Project saves, error exports
 * and opens are only started here, and the project reports back through events that end in
 * SaveCompleted or OpenCompleted. The grid shows one board of the loaded file at a time, chosen by
 * ShowBoard, or the list that a file match returns.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Visio.ProjectHandling;

namespace Visio
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Public so that bindings against the window, which is its own DataContext, can reach the
        /// serial status and the utility values.
        /// </summary>
        public ViewModelSerial Serial { get; } = ViewModelSerial.ViewModelSerialInstance;
        public Utility Utility { get; } = Utility.UtilityInstance;

        private ViewModelFile file = ViewModelFile.ViewModelFileInstance;
        private Infos infos;
        private AutoUpdateProject project;
        private ToastViewModel toast;
        /// <summary>
        /// Stays null until Load Report succeeds, and the component-errors report refuses to run
        /// without it.
        /// </summary>
        private Report reference;
        /// <summary>
        /// Holds the path of the project being saved, or null while an error export runs, so
        /// SaveCompleted records the projects state only after a real save.
        /// </summary>
        private string savingProjectPath;
        private int board;

        public MainWindow()
        {
            InitializeComponent();
            DataContext = this;
        }

        /// <summary>
        /// The camera view follows the preferences, which LoadPrefs applies, and the worker-thread
        /// events of the projects are dispatched to this window's thread.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            toast = new ToastViewModel();
            // One handler serves the file's and the project's error events: it joins the event's
            // messages with line breaks into a single toast on the window's thread.
            EventHandler<GenericEventArgs> showErrors = (s, args) => Dispatcher.Invoke(() => toast.ShowError(string.Join("\n", args.Messages)));
            file.OnLoadingError += showErrors;
            file.OnLoadingWarning += (s, args) => Dispatcher.Invoke(() => toast.ShowWarning(string.Join("\n", args.Messages)));

            Prefs prefs = Prefs.PrefsInstance;
            Camera camera = Camera.CameraInstance;
            cameraView.Content = camera.Stream;
            // Any change on the camera, whatever property raised it, sets the stream's device
            // again from camera.Device.
            camera.PropertyChanged += (s, args) => camera.Stream.VideoCaptureDevice = camera.Device;
            // The marker image is loaded from the application's resources through a pack URI built
            // from prefs.MarkerUri.
            prefs.MarkerChanged += (s, args) => marker.Source = new BitmapImage(new Uri("pack://application:,,,/" + prefs.MarkerUri));
            prefs.ZoomChanged += (s, args) => zoom.ScaleX = zoom.ScaleY = prefs.Zoom;
            SetupInfo.LoadPrefs();
            prefs.LoadPrefs();

            infos = new Infos();
            project = new AutoUpdateProject();
            project.OnProgressUpdate += (s, value) => Dispatcher.Invoke(() => progress.Value = value);
            project.OnSaveCompleted += (s, args) => Dispatcher.Invoke(SaveCompleted);
            project.OnOpenCompleted += (s, args) => Dispatcher.Invoke(OpenCompleted);
            project.OnLoadingError += showErrors;
            project.OnSaveError += showErrors;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // toast is still null if the window closes before Window_Loaded ran, hence the null
            // check; TempFileManager.EliminaCartelle is called even then.
            toast?.OnUnloaded();
            TempFileManager.EliminaCartelle();
        }

        private void ShowBoard(int index)
        {
            if (file.Components == null) return;
            // Clamps the index into the loaded boards: with three boards, 3 becomes 2 and -1
            // becomes 0, which holds next and previous at the ends.
            board = Math.Max(0, Math.Min(index, file.Components.Length - 1));
            grid.ItemsSource = file.Components[board];
            // The label counts from one, so index 2 of three boards reads Board 3 of 3.
            boardText.Content = "Board " + (board + 1) + " of " + file.Components.Length;
        }

        /// <summary>
        /// Runs a file operation and shows its failure as an error toast.
        /// </summary>
        private void Try(Action action, string success)
        {
            try
            {
                action();
                // Reached only when the action returns, so a thrown exception skips the success
                // toast.
                toast.ShowSuccess(success);
            }
            catch (Exception ex)
            {
                toast.ShowError(ex.Message);
            }
        }

        private string AskOpen(string filter)
        {
            OpenFileDialog dlg = new OpenFileDialog { Filter = filter };
            // Gives null when the dialog is cancelled, and each caller stops on null.
            return dlg.ShowDialog(this) == true ? dlg.FileName : null;
        }

        private string AskSave(string filter, string fileName = "")
        {
            SaveFileDialog dlg = new SaveFileDialog { Filter = filter, FileName = fileName };
            return dlg.ShowDialog(this) == true ? dlg.FileName : null;
        }

        private ProjectInfoDialog AskProjectInfo()
        {
            // The dialog is prefilled with the current Utility.Operatore and Utility.Batch, and
            // the method gives it back for its answers, or null on cancel.
            ProjectInfoDialog dialog = new ProjectInfoDialog(Utility.Operatore, Utility.Batch) { Owner = this };
            return dialog.ShowDialog() == true ? dialog : null;
        }

        /// <summary>
        /// Enables the commands bound to this handler only while a file is loaded.
        /// </summary>
        private void FileLoaded_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = file.IsLoaded;
        }

        private void Open_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Opening over a loaded file needs confirmation, and the loaded project is closed
            // through infos before anything else is asked.
            if (file.IsLoaded)
            {
                if (new ConfirmMessageBox("A file is loaded. Close it and open another?") { Owner = this }.ShowDialog() != true) return;
                infos.JsonInfosInstance.CloseProject();
            }
            SeparatorMessageBox settings = new SeparatorMessageBox { Owner = this };
            if (settings.ShowDialog() != true) return;
            file.NBoardsX = settings.NumBoardsX;
            file.NBoardsY = settings.NumBoardsY;
            // The settings choose between an RPT file, opened with RptProjectOpen, and a placement
            // file, opened with LoadFile.
            string fileName = AskOpen(settings.IsTypeRpt ? "RPT file|*.txt;*.rpt;*.vis|All files|*.*" : "Placement file|*.mnt;*.txt;*.csv|All files|*.*");
            if (fileName == null) return;
            if (settings.IsTypeRpt) file.RptProjectOpen(fileName);
            else file.LoadFile(fileName);
            if (file.NBoardsX * file.NBoardsY > 1)
            {
                BoardsRotationWindow rotations = new BoardsRotationWindow(file.NBoardsX, file.NBoardsY) { Owner = this };
                if (rotations.ShowDialog() == true) file.ApplyRotations(rotations.BoardRotations);
            }
            if (settings.CreateRptFromImage)
            {
                string image = settings.ImageFileName;
                // A PDF drawing is first turned into an image whose path replaces the PDF's, and
                // only the first board's components go to the creation window.
                if (Path.GetExtension(image).ToLower() == ".pdf") image = new PdfToImageConverter(image).Convert();
                new FAICreationWindow(image, file.Components[0], settings.BoardSize) { Owner = this }.ShowDialog();
            }
            ShowBoard(0);
        }

        private void SaveAs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string fileName = AskSave("Text file|*.txt");
            if (fileName != null) Try(() => file.SaveFile(fileName), "File saved");
        }

        private void SaveReport_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string fileName = AskSave("CSV file|*.csv");
            if (fileName != null) Try(() => file.SaveFileCsv(fileName), "Report saved");
        }

        private void ExportAs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ProjectInfoDialog info = AskProjectInfo();
            string fileName = info == null ? null : AskSave("CSV file|*.csv");
            if (fileName != null) Try(() => file.SaveFileCsv(fileName, info.ResponseOperatorText, info.ResponseBatchText), "File exported");
        }

        private void SaveProject_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ProjectInfoDialog info = AskProjectInfo();
            // getCurrentTimestamp runs before GetProjectName supplies the suggested file name,
            // even when the info dialog was cancelled.
            project.getCurrentTimestamp();
            string fileName = info == null ? null : AskSave("Project|*.vspj", project.GetProjectName());
            if (fileName == null) return;
            savingProjectPath = fileName;
            // The save is only started here: SaveCompleted follows through OnSaveCompleted, and a
            // failure arrives through OnSaveError as an error toast.
            project.StartThreadSaveProject(fileName, file.FileName, info.ResponseOperatorText, info.ResponseBatchText);
        }

        private void ExportErrors_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ProjectInfoDialog info = AskProjectInfo();
            string fileName = info == null ? null : AskSave("Project|*.vspj");
            if (fileName == null) return;
            // Set to null so that SaveCompleted, which shares the completion event with saves,
            // does not record this export as the projects state.
            savingProjectPath = null;
            project.StartThreadExportErrors(fileName, file.FileName, info.ResponseOperatorText, info.ResponseBatchText);
        }

        private void SaveCompleted()
        {
            if (savingProjectPath != null) infos.SaveProjectsState(savingProjectPath);
            toast.ShowSuccess("Project saved");
        }

        private void OpenProject_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string fileName = AskOpen("Project|*.vspj");
            if (fileName != null) project.StartThreadOpenProject(fileName, infos);
        }

        private void OpenCompleted()
        {
            // The references dialog is skipped when infos remembers the choice, and a choice of
            // nouse clears Serial.FidSet and Serial.ZeroSet.
            if (!infos.RememberChoiceRefs) new RefsMessageBox(infos) { Owner = this }.ShowDialog();
            if (infos.SelectedChoiceRefs == "nouse")
            {
                Serial.FidSet = false;
                Serial.ZeroSet = false;
            }
            ShowBoard(0);
            toast.ShowSuccess("Project opened");
        }

        private void LoadReport_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string fileName = AskOpen("Text file|*.txt|All files|*.*");
            // The assignment happens only after the Report constructor returns, so a file that
            // fails to read keeps the previous reference.
            if (fileName != null) Try(() => reference = new Report(fileName), "Reference report loaded");
        }

        private void CreateReportComponentErrors_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (reference == null)
            {
                toast.ShowWarning("Load a reference report first!");
                return;
            }
            ReportFilterWindow filter = new ReportFilterWindow { Owner = this };
            // The errors window is modeless, so it stays open beside the main window; it gets all
            // boards together with the reference and the chosen filter.
            if (filter.ShowDialog() == true) new ReportComponentErrorsWindow(file.Components, reference, filter) { Owner = this }.Show();
        }

        private void FileMatch_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (new SeparatorMessageBox(true) { Owner = this }.ShowDialog() != true) return;
            string oldFile = AskOpen("Old placement file|*.*");
            string newFile = oldFile == null ? null : AskOpen("New placement file|*.*");
            // Both files are needed, and cancelling the first one skips the second dialog and ends
            // the command.
            if (newFile == null) return;
            InputWindow fiducial = new InputWindow("Fiducial part name") { Owner = this };
            if (fiducial.ShowDialog() != true) return;
            FileMatcher matcher = new FileMatcher();
            matcher.setFiducialComponent(fiducial.Value);
            // A file that fails to load ends the command with an error toast and leaves the grid
            // as it was.
            try
            {
                matcher.loadOldFile(oldFile);
                matcher.loadNewFile(newFile);
            }
            catch (Exception ex)
            {
                toast.ShowError(ex.Message);
                return;
            }
            // From here the grid shows the match result instead of a board, until ShowBoard runs
            // again, for example through next or previous board.
            grid.ItemsSource = matcher.Compare();
            boardText.Content = "Match of " + Path.GetFileName(oldFile) + " and " + Path.GetFileName(newFile);
        }

        private void GoToPrefs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            new Setup { Owner = this }.ShowDialog();
        }

        private void OpenGym_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            new GymWindow { Owner = this }.ShowDialog();
        }

        private void TakePicture_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Needs a selected grid row that holds a Component; otherwise only a warning is shown.
            if (grid.SelectedItem is Component selected) Try(() => Camera.CameraInstance.TakePicture(selected), "Picture saved");
            else toast.ShowWarning("Select a component first!");
        }

        /// <summary>
        /// The zoom stays within the Setup slider's range, 1 to 10.
        /// </summary>
        private void ZoomPlus_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Prefs.PrefsInstance.SetZoom(Math.Min(10, Prefs.PrefsInstance.Zoom + 1));
        }

        private void ZoomMinus_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Uses the same range as zoom in: at zoom 1, Max(1, 0) keeps it at 1.
            Prefs.PrefsInstance.SetZoom(Math.Max(1, Prefs.PrefsInstance.Zoom - 1));
        }

        private void ClearError_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            toast.ClearMessages(Serial.ErrorMessage);
        }

        private void NextBoard_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Past the last board, ShowBoard keeps showing the last one.
            ShowBoard(board + 1);
        }

        private void PreviousBoard_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ShowBoard(board - 1);
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            new AboutWindow { Owner = this }.ShowDialog();
        }
    }
}

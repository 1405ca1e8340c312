/*
 * Declares the application's routed commands as static fields, each owned by MainWindow and
 * carrying its display text, its name and, for most of them, the keyboard gestures that raise it.
 * The fields are built once, in textual order, when the class is first touched, and every binding
 * that refers to a field shares that one instance. A command does nothing by itself: WPF finds a
 * handler by routing it through elements whose CommandBindings list that instance, and it matches
 * a command's gestures against key input only along such a route. No two commands here share a
 * gesture, so a new gesture should be checked against the whole list.
 */
using System.Windows.Forms;
using System.Windows.Input;

namespace Visio
{
    /// <summary>
    /// A CommandBinding matches its command by instance, so a second RoutedUICommand with the same
    /// name would not reach the handlers bound to these fields.
    /// </summary>
    public static class Command
    {
        /// <summary>
        /// D0 is the digit key on the main row, not the numeric keypad. KeyGesture accepts a letter
        /// or digit key only together with Ctrl, Alt or Windows, so a bare letter or digit gesture
        /// would throw while the static fields initialize and leave the whole class unusable.
        /// </summary>
        public static readonly RoutedUICommand SetFidRef = new RoutedUICommand
        (
            "Set components as Fid Ref", "SetFidRef", typeof(MainWindow),
            new InputGestureCollection
            {
                new KeyGesture(Key.D0, ModifierKeys.Alt)
            }
        );

        /// <summary>
        /// Ctrl+0 here, Alt+0 on SetFidRef and Ctrl+1 on SetZeroRef group the reference and origin
        /// commands on the digit row; the two 0 gestures stay apart only through their modifiers.
        /// </summary>
        public static readonly RoutedUICommand GoToOrigin = new RoutedUICommand
        (
            "Send camera to origin", "GoToOrigin", typeof(MainWindow),
            new InputGestureCollection()
            {
                new KeyGesture(Key.D0, ModifierKeys.Control)
            }
        );

        public static readonly RoutedUICommand SetZeroRef = new RoutedUICommand
        (
            "Set zero reference", "SetZeroRef", typeof(MainWindow),
            new InputGestureCollection()
            {
                new KeyGesture(Key.D1, ModifierKeys.Control)
            }
        );

        /// <summary>
        /// Ctrl+Return and Shift+Return split the Return key between GoToIndex and GoToZeroRef, and
        /// plain Return is left unbound here.
        /// </summary>
        public static readonly RoutedUICommand GoToIndex = new RoutedUICommand
        (
            "Goes to selected index", "GoToIndex", typeof(MainWindow),
            new InputGestureCollection()
            {
                new KeyGesture(Key.Return, ModifierKeys.Control)
            }
        );

        public static readonly RoutedUICommand GoToZeroRef = new RoutedUICommand
        (
            "Goes to zero ref", "GoToZeroRef", typeof(MainWindow),
            new InputGestureCollection()
            {
                new KeyGesture(Key.Return, ModifierKeys.Shift)
            }
        );

        /// <summary>
        /// Each jog gesture uses the arrow opposite to the command's name: Down raises JogUp, Up
        /// raises JogDown, Right raises JogLeft and Left raises JogRight. The same pairing repeats
        /// in the Shift and Ctrl sets below, so a change to one direction has to be mirrored in all
        /// three sets. Arrow keys are valid gestures without a modifier.
        /// </summary>
        public static readonly RoutedUICommand JogUp = new RoutedUICommand
        (
            "Move camera up", "JogUp", typeof(MainWindow),
            new InputGestureCollection()
            {
                new KeyGesture(Key.Down)
            }
        );

        public static readonly RoutedUICommand JogLeft = new RoutedUICommand
        (
            "Move camera left", "JogLeft", typeof(MainWindow),
            new InputGestureCollection()
            {
                new KeyGesture(Key.Right)
            }
        );

        public static readonly RoutedUICommand JogRight = new RoutedUICommand
        (
            "Move camera right", "JogRight", typeof(MainWindow),
            new InputGestureCollection()
            {
                new KeyGesture(Key.Left)
            }
        );

        public static readonly RoutedUICommand JogDown = new RoutedUICommand
        (
            "Move camera down", "JogDown", typeof(MainWindow),
            new InputGestureCollection()
            {
                new KeyGesture(Key.Up)
            }
        );

        /// <summary>
        /// F10 needs no modifier because KeyGesture accepts function keys on their own.
        /// </summary>
        public static readonly RoutedUICommand SwitchMode = new RoutedUICommand
        (
            "Switch table/jog", "SwitchMode", typeof(MainWindow),
            new InputGestureCollection()
            {
                new KeyGesture(Key.F10)
            }
        );

        /// <summary>
        /// Like every command here declared with only three arguments, Gym has no gesture. It can
        /// be raised only by a UI element or by code that invokes it.
        /// </summary>
        public static readonly RoutedUICommand Gym = new RoutedUICommand
        (
            "Execute Gym", "Gym", typeof(MainWindow)
        );

        /// <summary>
        /// Ctrl+S saves a file here, while Ctrl+Alt+S on SaveProject saves a project. Ctrl+A and
        /// Ctrl+Alt+A split Open and OpenProject the same way.
        /// </summary>
        public static readonly RoutedUICommand SaveAs = new RoutedUICommand
        (
            "Save file", "SaveAs", typeof(MainWindow),
            new InputGestureCollection()
            {
                new KeyGesture(Key.S, ModifierKeys.Control)
            }
        );

        public static readonly RoutedUICommand Open = new RoutedUICommand
        (
            "Open file", "Open", typeof(MainWindow),
            new InputGestureCollection()
            {
                new KeyGesture(Key.A, ModifierKeys.Control)
            }
        );

        public static readonly RoutedUICommand GoToPrefs = new RoutedUICommand
        (
            "Open preference window", "GoToPrefs", typeof(MainWindow),
            new InputGestureCollection()
            {
                new KeyGesture(Key.D, ModifierKeys.Control)
            }
        );

        public static readonly RoutedUICommand OpenGym = new RoutedUICommand
        (
            "Open Gym Window", "OpenGym", typeof(MainWindow),
            new InputGestureCollection()
            {
                new KeyGesture(Key.F, ModifierKeys.Control)
            }
        );

        /// <summary>
        /// Shift selects the Mult1 set and Ctrl the Mult2 set, both on the same reversed arrows.
        /// Handlers can tell the sets apart only by which command instance arrives.
        /// </summary>
        public static readonly RoutedUICommand JogUpMult1 = new RoutedUICommand
        (
            "Move camera up mult1", "JogUpMult1", typeof(MainWindow),
            new InputGestureCollection()
            {
                new KeyGesture(Key.Down, ModifierKeys.Shift)
            }
        );

        public static readonly RoutedUICommand JogDownMult1 = new RoutedUICommand
        (
            "Move camera down mult1", "JogDownMult1", typeof(MainWindow),
            new InputGestureCollection()
            {
                new KeyGesture(Key.Up, ModifierKeys.Shift)
            }
        );

        public static readonly RoutedUICommand JogLeftMult1 = new RoutedUICommand
        (
            "Move camera left mult1", "JogLeftMult1", typeof(MainWindow),
            new InputGestureCollection()
            {
                new KeyGesture(Key.Right, ModifierKeys.Shift)
            }
        );

        public static readonly RoutedUICommand JogRightMult1 = new RoutedUICommand
        (
            "Move camera right mult1", "JogRightMult1", typeof(MainWindow),
            new InputGestureCollection()
            {
                new KeyGesture(Key.Left, ModifierKeys.Shift)
            }
        );

        /// <summary>
        /// Ctrl+arrow is taken by the Mult2 jogs, so any other command given a Ctrl+arrow gesture
        /// would clash with them.
        /// </summary>
        public static readonly RoutedUICommand JogUpMult2 = new RoutedUICommand
        (
            "Move camera up mult2", "JogUpMult2", typeof(MainWindow),
            new InputGestureCollection()
            {
                new KeyGesture(Key.Down, ModifierKeys.Control)
            }
        );

        public static readonly RoutedUICommand JogDownMult2 = new RoutedUICommand
        (
            "Move camera down mult2", "JogDownMult2", typeof(MainWindow),
            new InputGestureCollection()
            {
                new KeyGesture(Key.Up, ModifierKeys.Control)
            }
        );

        public static readonly RoutedUICommand JogLeftMult2 = new RoutedUICommand
        (
            "Move camera left mult2", "JogLeftMult2", typeof(MainWindow),
            new InputGestureCollection()
            {
                new KeyGesture(Key.Right, ModifierKeys.Control)
            }
        );

        public static readonly RoutedUICommand JogRightMult2 = new RoutedUICommand
        (
            "Move camera right mult2", "JogRightMult2", typeof(MainWindow),
            new InputGestureCollection()
            {
                new KeyGesture(Key.Left, ModifierKeys.Control)
            }
        );

        /// <summary>
        /// Calibrate, TableUp and TableDown pass an empty gesture collection, which acts the same
        /// as the three-argument form: no key raises them.
        /// </summary>
        public static readonly RoutedUICommand Calibrate = new RoutedUICommand
        (
            "Calibrate Jog Movement", "Calibrate", typeof(MainWindow),
            new InputGestureCollection()
            {
            }
        );

        public static readonly RoutedUICommand TableUp = new RoutedUICommand
        (
            "Move focus up", "TableUp", typeof(MainWindow),
            new InputGestureCollection()
            {
            }
        );

        public static readonly RoutedUICommand TableDown = new RoutedUICommand
        (
            "Move focus down", "TableDown", typeof(MainWindow),
            new InputGestureCollection()
            {
            }
        );

        /// <summary>
        /// The Ctrl+Alt gestures on S, A, R and C belong to the project, report and error commands.
        /// KeyGesture compares modifiers exactly, so Ctrl+Alt+C reaches ClearError while plain
        /// Ctrl+C reaches CopyRecord.
        /// </summary>
        public static readonly RoutedUICommand SaveProject = new RoutedUICommand
        (
            "Save autoupdate project", "SaveProject", typeof(MainWindow),
            new InputGestureCollection()
            {
                new KeyGesture(Key.S,ModifierKeys.Alt | ModifierKeys.Control)
            }
        );

        /// <summary>
        /// StartAutoUpdate and StopAutoUpdate carry no gestures, so no key starts or stops the
        /// operation.
        /// </summary>
        public static readonly RoutedUICommand StartAutoUpdate = new RoutedUICommand
        (
            "Start autoupdate operation", "StartAutoUpdate", typeof(MainWindow)
        );

        public static readonly RoutedUICommand OpenProject = new RoutedUICommand
        (
            "Open autoupdate project", "OpenProject", typeof(MainWindow),
            new InputGestureCollection()
            {
                new KeyGesture(Key.A,ModifierKeys.Alt | ModifierKeys.Control)
            }
        );

        /// <summary>
        /// The three Enable commands take no gestures and differ only by instance.
        /// </summary>
        public static readonly RoutedUICommand EnableLive = new RoutedUICommand
        (
            "Enable Live View", "EnableLive", typeof(MainWindow)
        );

        public static readonly RoutedUICommand EnablePictures = new RoutedUICommand
        (
            "Enable Pictures View", "EnablePictures", typeof(MainWindow)
        );

        public static readonly RoutedUICommand EnableJog = new RoutedUICommand
        (
            "Enable Jog Movement", "EnableJog", typeof(MainWindow)
        );

        public static readonly RoutedUICommand StopAutoUpdate = new RoutedUICommand
        (
            "Stop AutoUpdate", "StopAutoUpdate", typeof(MainWindow)
        );

        public static readonly RoutedUICommand LoadReport = new RoutedUICommand
        (
            "Load Report", "LoadReport", typeof(MainWindow)
        );

        public static readonly RoutedUICommand NextBoard = new RoutedUICommand
        (
            "Next Board", "NextBoard", typeof(MainWindow)
        );

        public static readonly RoutedUICommand PreviousBoard = new RoutedUICommand
        (
            "Previous Board", "PreviousBoard", typeof(MainWindow)
        );

        public static readonly RoutedUICommand SaveReport = new RoutedUICommand
        (
            "Save Report", "SaveReport", typeof(MainWindow),
            new InputGestureCollection()
            {
                new KeyGesture(Key.R, ModifierKeys.Alt | ModifierKeys.Control)
            }
        );

        public static readonly RoutedUICommand ExportAs = new RoutedUICommand
        (
            "Export file", "ExportAs", typeof(MainWindow),
            new InputGestureCollection()
            {
                new KeyGesture(Key.E, ModifierKeys.Control)
            }
        );

        public static readonly RoutedUICommand ClearError = new RoutedUICommand
        (
            "Clear Error", "ClearError", typeof(MainWindow),
            new InputGestureCollection()
            {
                new KeyGesture(Key.C, ModifierKeys.Alt | ModifierKeys.Control)
            }
        );

        /// <summary>
        /// ZoomPlus and ZoomMinus have no gestures. From here to the end of the class, only
        /// CopyRecord and EraseRecord carry one.
        /// </summary>
        public static readonly RoutedUICommand ZoomPlus = new RoutedUICommand
        (
            "Zoom Plus", "ZoomPlus", typeof(MainWindow)
        );

        public static readonly RoutedUICommand ZoomMinus = new RoutedUICommand
        (
            "Zoom Minus", "ZoomMinus", typeof(MainWindow)
        );

        /// <summary>
        /// From FileMatch on, the first constructor argument, which WPF uses as the displayed Text,
        /// is the compact identifier, and the second, the Name, has spaces. Code that looks a
        /// command up by Name must therefore use the spaced form, such as "File Match".
        /// </summary>
        public static readonly RoutedUICommand FileMatch = new RoutedUICommand
        (
            "FileMatch", "File Match", typeof(MainWindow)
        );

        public static readonly RoutedUICommand TakePicture = new RoutedUICommand
        (
            "TakePicture", "Take Picture", typeof(MainWindow)
        );

        /// <summary>
        /// A menu item showing this command displays its Text, "CopyRecord". The gesture is Ctrl
        /// with C and no other modifier.
        /// </summary>
        public static readonly RoutedUICommand CopyRecord = new RoutedUICommand
        (
            "CopyRecord", "Copy Record", typeof(MainWindow),
            new InputGestureCollection()
            {
                new KeyGesture(Key.C, ModifierKeys.Control)
            }
        );

        public static readonly RoutedUICommand ExportErrors = new RoutedUICommand
        (
            "ExportErrors", "Export Errors", typeof(MainWindow)
        );

        public static readonly RoutedUICommand AssignCurrentPosition = new RoutedUICommand
        (
            "AssignCurrentPosition", "Assign Current Position", typeof(MainWindow)
        );

        /// <summary>
        /// Key.Cancel is neither a letter nor a digit, so it is accepted as a gesture with no
        /// modifier.
        /// </summary>
        public static readonly RoutedUICommand EraseRecord = new RoutedUICommand
        (
            "EraseRecord", "Erase Record", typeof(MainWindow),
            new InputGestureCollection()
            {
                new KeyGesture(Key.Cancel)
            }
        );

        public static readonly RoutedUICommand CreateReportComponentErrors = new RoutedUICommand
        (
            "CreateReportComponentError", "Create Report Component Errors", typeof(MainWindow)
        );

        public static readonly RoutedUICommand CalculateSimilarityScores = new RoutedUICommand
        (
            "CalculateSimilarityScores", "Calculate Similarity Scores", typeof(MainWindow)
        );
    }
}

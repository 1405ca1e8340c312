/*
 * Holds one shared view-model instance that loads a panel's component list from disk, keeps it as
 * one ObservableCollection per board, rewrites coordinates, and saves the result as pipe-separated
 * text. Loading dispatches on file type to three readers: pipe-separated project lines, CSV rows
 * mapped by CsvHelper, and MNT/TXT lines split on the preferred separator. Each reader fills
 * NBoardsX × NBoardsY slots and multiplies X and Y by InvertX and InvertY, so panel size,
 * inversion and SkipLines must be set before a load. The CSV and MNT readers report parse failures
 * through OnLoadingError instead of throwing. ApplyRotations then turns each board's coordinates
 * in place and copies fiducial positions into the serial view model.
 */
using CsvHelper;
using CsvHelper.Configuration;
using Visio.Csv;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;

namespace Visio
{
    public class ViewModelFile : BaseINPC
    {

        //FILE MODEL

        private static ViewModelFile viewModelFile;
        private string projectName;
        private bool isSaving;
        private bool isMultiple;

        // Panelization
        private int nBoardsX;
        private int nBoardsY;
        /// <summary>
        /// Sign multiplier applied to every loaded X coordinate; the constructor sets 1, and -1
        /// mirrors the board along X.
        /// </summary>
        private int invertX;
        private int invertY;
        private ObservableCollection<string>[] multipleBoardsPictures;
        private bool areBoardsRotated;
        /// <summary>
        /// Last list given to ApplyRotations, one angle per board index.
        /// </summary>
        private List<double> rotations;
        /// <summary>
        /// Number of leading lines the CSV and MNT readers discard before parsing; the project
        /// readers ignore it.
        /// </summary>
        private int skipLines;


        /// <summary>
        /// Backing store for Components, FileName, Body and IsLoaded, which all read and write
        /// through this object rather than through fields of their own.
        /// </summary>
        private CFile fileLoaded;

        /// <summary>
        /// Raised by LoadingError with the messages queued in the event args; subscribers show or
        /// log them.
        /// </summary>
        public event EventHandler<GenericEventArgs> OnLoadingError;
        public event EventHandler<GenericEventArgs> OnLoadingWarning;

        /// <summary>
        /// Created on first access and reused afterwards, which is why the constructor is private.
        /// </summary>
        public static ViewModelFile ViewModelFileInstance
        {
            get
            {
                if (viewModelFile == null)
                {
                    viewModelFile = new ViewModelFile();
                }
                return viewModelFile;
            }
        }

        public CFile FileLoaded
        {
            get { return fileLoaded; }
            set { fileLoaded = value; }
        }

        /// <summary>
        /// Assigning a new array raises the change notification, but storing a collection into one
        /// slot, as the loaders do, does not.
        /// </summary>
        public ObservableCollection<Component>[] Components
        {
            get { return FileLoaded.Components; }
            set { FileLoaded.Components = value; NotifyPropertyChanged("Components"); }
        }

        public string FileName
        {
            get { return FileLoaded.FileName; }
            set { FileLoaded.FileName = value; NotifyPropertyChanged("FileName"); }
        }

        /// <summary>
        /// Unlike the other pass-through properties, Body and IsLoaded raise no change notification
        /// when set.
        /// </summary>
        public string Body
        {
            get { return FileLoaded.Body; }
            set { FileLoaded.Body = value; }
        }

        public bool IsLoaded
        {
            get { return FileLoaded.IsLoaded; }
            set { FileLoaded.IsLoaded = value; }
        }

        public string ProjectName
        {
            get { return projectName; }
            set { projectName = value; NotifyPropertyChanged("ProjectName"); }
        }

        public bool IsSaving
        {
            get { return isSaving; }
            set { isSaving = value; NotifyPropertyChanged("IsSaving"); }
        }

        public bool IsMultiple
        {
            get { return isMultiple; }
            set { isMultiple = value; NotifyPropertyChanged("IsMultiple"); }
        }

        /// <summary>
        /// The panel has NBoardsX × NBoardsY boards, one collection slot each; for a 3 × 2 panel
        /// the loaders build six slots, indices 0 to 5.
        /// </summary>
        public int NBoardsX { get => nBoardsX; set => nBoardsX = value; }
        public int NBoardsY { get => nBoardsY; set => nBoardsY = value; }

        public int InvertX { get => invertX; set => invertX = value; }
        public int InvertY { get => invertY; set => invertY = value; }

        public List<double> Rotations { get => rotations; set => rotations = value; }

        public int SkipLines { get => skipLines; set => skipLines = value; }

        /// <summary>
        /// Defaults describe a single board with no inversion, no rotation and no skipped lines.
        /// </summary>
        private ViewModelFile()
        {
            FileLoaded = new CFile();
            NBoardsX = 1;
            NBoardsY = 1;
            InvertX = 1;
            InvertY = 1;
            areBoardsRotated = false;
            skipLines = 0;
        }

        /// <summary>
        /// Rebuilds boards from the Board number stored on each line instead of copying one board
        /// across the panel. If the file can't be opened, the loader tries a .vis file with the
        /// same name in the same folder, and passes that failure on to the caller.
        /// </summary>
        public void AutoUpdateProjectOpen(String filename)
        {
            // FileName is set before any line is read because RecalculateImageUri locates the
            // pictures folder from it.
            FileName = filename;
            // Slots start as null here; a slot gets a collection only when a line for that board
            // is read.
            Components = new ObservableCollection<Component>[NBoardsX * NBoardsY];

            string line;
            StreamReader file;
            try
            {
                // If the named file cannot be opened, the fallback open below is tried, and if
                // that fails too the exception leaves the method.
                file = System.IO.File.OpenText(filename);
            }
            catch
            {
                file = System.IO.File.OpenText(Path.Combine(Path.GetDirectoryName(filename), (Path.GetFileNameWithoutExtension(filename) + ".vis")));
            }

            while (!file.EndOfStream)
            {
                line = file.ReadLine();
                    // Splitting keeps empty fields, so each value stays at its position in the
                    // queue handed to the Component constructor.
                    Queue<string> splitted = splitToListProject(line);
                    try
                    {
                        Component component = new Component(splitted);
                        // Stored picture paths are pointed at the pictures folder beside the
                        // opened file, or set to "None" when no such picture exists there.
                        component.ImageUri = RecalculateImageUri(component.ImageUri);
                        // The collections are bound to the UI, so they are grown and added to on
                        // the application's dispatcher thread.
                        Application.Current.Dispatcher.Invoke(new Action(delegate ()
                        {
                            // Grows the slot array when a line names a board past its end; with a
                            // 1 × 1 panel, a line for board 3 gives a length-4 array whose slots 1
                            // and 2 stay null until lines for them arrive.
                            if (Components.Length <= component.Board)
                            {
                                ObservableCollection<Component>[] grown = new ObservableCollection<Component>[component.Board + 1];
                                Array.Copy(Components, grown, Components.Length);
                                Components = grown;
                            }
                            if (Components[component.Board] == null)
                            {
                                Components[component.Board] = new ObservableCollection<Component>();
                            }
                            Components[component.Board].Add(component);
                        }));
                    }
                    catch (Exception)
                    {
                        // The reset array has all slots null and IsLoaded is left unchanged before
                        // the exception is passed on.
                        Components = new ObservableCollection<Component>[NBoardsX * NBoardsY];
                        file.Close();
                        throw;
                    }
            }
            // The project name is the file name without its folder or extension: "panel.txt" gives
            // "panel".
            ProjectName = Path.GetFileNameWithoutExtension(filename);
            fileLoaded.IsLoaded = true;
            file.Close();
        }

        /// <summary>
        /// Copies the lines stored for board 0 into every board slot of the panel; with
        /// loadAllBoards set, lines of every stored board are merged into each slot instead.
        /// </summary>
        public void RptProjectOpen(String filename, bool loadAllBoards = false)
        {
            FileName = filename;
            Components = new ObservableCollection<Component>[NBoardsX * NBoardsY];

            string line;
            StreamReader file;
            // The file is opened and read once for each board slot, so a 2 × 2 panel reads it four
            // times.
            for (int i = 0; i < (NBoardsY * NBoardsX); i++)
            {
                Components[i] = new ObservableCollection<Component>();
                try
                {
                    file = System.IO.File.OpenText(filename);
                }
                catch
                {
                    try
                    {
                        file = System.IO.File.OpenText(Path.Combine(Path.GetDirectoryName(filename), (Path.GetFileNameWithoutExtension(filename) + ".vis")));
                    }
                    catch
                    {
                        // When neither file opens, the method ends with slot i empty, later slots
                        // null, and IsLoaded unchanged, without raising an error event.
                        return;
                    }
                }

                while (!file.EndOfStream)
                {
                    line = file.ReadLine();
                    // Blank lines, such as a trailing newline, are skipped rather than treated as
                    // formatting errors.
                    if (line.Equals(""))
                        continue;
                    
                        try
                        {
                            Queue<string> splitted = splitToListProject(line);

                            Component component = new Component(splitted);

                            // Without loadAllBoards, only lines whose stored board number is 0 are
                            // used as the template for each board.
                            if (component.Board != 0 && !loadAllBoards)
                                continue;
                            // The stored board number is replaced by the slot being filled, so
                            // every copy belongs to the board it sits in.
                            component.Board = i;

                            // Inversion is applied to each copy as it is read, since every pass
                            // builds new Component objects from the text.
                            component.XCoord *= invertX;
                            component.YCoord *= invertY;
                            Components[component.Board].Add(component);

                        }
                        catch (Exception)
                        {
                            GenericEventArgs ev = new GenericEventArgs();
                            ev.Messages.Enqueue("Formatting Error!");
                            LoadingError(ev);
                            // After a formatting error every board is left empty, and the file is
                            // neither read again for the other boards nor marked loaded.
                            Components = new ObservableCollection<Component>[NBoardsX * NBoardsY];
                            for (int j = 0; j < Components.Length; j++)
                                Components[j] = new ObservableCollection<Component>();
                            file.Close();
                            return;
                        }
                    
                }
                file.Close();
            }

            // Reached only when every pass finished without a parse error or an open failure.
            ProjectName = Path.GetFileNameWithoutExtension(filename);
            fileLoaded.IsLoaded = true;
        }

        /// <summary>
        /// Splits on "|" keeping empty entries, so "R1||20" gives three fields with an empty middle
        /// one, not two.
        /// </summary>
        private Queue<String> splitToListProject(String line)
        {
            String[] splitted = line.Split(new String[] { "|" }, System.StringSplitOptions.None);
            return new Queue<string>(splitted);
        }

        public void LoadFile(String filename)
        {
            // The extension check is case-insensitive, so "board.TXT" goes to the MNT reader; any
            // other extension, or none, goes to the CSV reader.
            if (Path.GetExtension(filename).ToLower() == ".mnt" || Path.GetExtension(filename).ToLower() == ".txt")
                MNT_FileOpen(filename);
            else
                CsvOpen(filename);
        }

        public void CsvOpen(String filename)
        {
            // Invariant culture fixes the number format so CSV numbers parse the same on every
            // machine; rows have no header, and columns are matched by the order in the
            // preferences.
            var csvConfig = new CsvConfiguration(CultureInfo.InvariantCulture) { HasHeaderRecord = false, Delimiter = Prefs.PrefsInstance.Separator };
            
            // The separator must be exactly one character, since char.Parse throws otherwise; this
            // runs outside the try block, so that exception reaches the caller.
            if (csvConfig.WhiteSpaceChars.Contains(char.Parse(Prefs.PrefsInstance.Separator)))
            {
                GenericEventArgs e = new GenericEventArgs();
                e.Messages.Enqueue("Whitespace chars are not valid separators");
                LoadingError(e);
                return;
            }
            try
            {
                using (var sr = new StreamReader(filename))
                using (var reader = new CsvReader(sr, csvConfig))
                {
                    // Each Read consumes one row, so GetRecords starts mapping at the first row
                    // after the skipped ones.
                    for (int i = 0; i < skipLines; i++)
                        reader.Read();
                    reader.Context.RegisterClassMap(new ComponentMap(Prefs.PrefsInstance.HeaderOrder));
                    // ToList forces every row to be mapped here, so a bad row is caught by the
                    // handler below rather than failing later during enumeration.
                    List<Component> components = reader.GetRecords<Component>().ToList();
                    foreach (Component component in components)
                    {
                        component.XCoord *= InvertX;
                        component.YCoord *= InvertY;
                        // CSV rows carry no notes or pictures, so both start as "None", the same
                        // placeholder the save methods write for empty values.
                        component.WrongNote = "None";
                        component.ImageUri = "None";
                    }
                    
                    Components = new ObservableCollection<Component>[NBoardsX * NBoardsY];
                    for (int i = 0; i < (NBoardsY * NBoardsX); i++)
                    {
                        // Each board gets its own copies of the parts, so each carries its own board
                        // number, position and marks.
                        Components[i] = new ObservableCollection<Component>(components.Select(c => new Component(c)));
                        foreach (Component component in Components[i])
                            component.Board = i;
                    }
                }
            }
            catch (Exception)
            {
                // On any read or mapping failure, every board is left as an empty collection, so
                // later code that indexes the slots finds no nulls.
                Components = new ObservableCollection<Component>[NBoardsX * NBoardsY];
                for (int i = 0; i < (NBoardsY * NBoardsX); i++)
                {
                    Components[i] = new ObservableCollection<Component>();
                }
                GenericEventArgs ev = new GenericEventArgs();
                ev.Messages.Enqueue("The file can't be loaded. Check errors in the field order or in the separator definitions.");
                LoadingError(ev);
            }
            // These run even after a failure, so the file counts as loaded with empty boards and
            // the error is known only through the event.
            FileName = filename;
            ProjectName = Path.GetFileNameWithoutExtension(filename);
            fileLoaded.IsLoaded = true;
        }


        public void MNT_FileOpen(String filename)
        {
            try
            {
                // Per-line conversion errors are handled inside getComponentsFromMnt; only
                // exceptions escaping it, such as a file that cannot be opened, reach the handler
                // below.
                Components = getComponentsFromMnt(NBoardsX*NBoardsY, filename);
            }
            catch (Exception e)
            {
                Components = new ObservableCollection<Component>[NBoardsX * NBoardsY];
                for (int i = 0; i < (NBoardsY * NBoardsX); i++)
                {
                    Components[i] = new ObservableCollection<Component>();
                }
                GenericEventArgs ev = new GenericEventArgs();
                ev.Messages.Enqueue(e.Message);
                LoadingError(ev);
            }

            FileName = filename;
            ProjectName = Path.GetFileNameWithoutExtension(filename);
            fileLoaded.IsLoaded = true;
        }

        /// <summary>
        /// Builds boardNumber collections by reading the whole file once per board and tagging each
        /// component with that board's index; unreadable lines are skipped, and a boardNumber of 0
        /// returns an empty array.
        /// </summary>
        public ObservableCollection<Component>[] getComponentsFromMnt(int boardNumber, string filename)
        {
            ObservableCollection<Component>[] components = new ObservableCollection<Component>[boardNumber];

            for (int i = 0; i < (boardNumber); i++)
            {
                components[i] = new ObservableCollection<Component>();
                {
                    String line;
                    // This open is outside the per-line try, so a missing file throws out of the
                    // method to the caller.
                    StreamReader file = System.IO.File.OpenText(filename);
                    int lineNumber = skipLines;
                    for (int j = 0; j < skipLines; j++)
                        if(file.ReadLine() == null)
                            break;
                    while (!file.EndOfStream)
                    {
                        line = file.ReadLine();
                        lineNumber++;
                        if (line.Equals(""))
                            continue;

                        try
                        {
                            // Double quotes are removed before splitting, so quoted fields like
                            // "R1" arrive as R1.
                            String[] splitted = splitToArrayMNT(line.Replace("\"", ""));
                            Component component = new Component(splitted, i);
                            component.XCoord *= invertX;
                            component.YCoord *= invertY;
                            components[i].Add(component);
                        }
                        catch (Exception)
                        {
                            GenericEventArgs ev = new GenericEventArgs();
                            ev.Messages.Enqueue("Could not convert line " + lineNumber + ", check the file!");
                            // Each board rereads the file, so the line is reported on the first pass only.
                            if (i == 0)
                                LoadingError(ev);
                        }

                    }
                    file.Close();
                }
            }
                // Boards are filled from identical text, so each holds the same parts at the same
                // coordinates, differing only in board index.
                return components;
        }

        /// <summary>
        /// Looks for the picture by file name in a "pictures" folder next to the current FileName;
        /// "R1.png" from any old location becomes that folder's R1.png when it exists there, and
        /// "None" when it does not.
        /// </summary>
        public string RecalculateImageUri(string oldUri)
        {
            String imageName;
            // "None" is the placeholder used for components without a picture, so it passes
            // through unchanged.
            if (oldUri == null || oldUri == "None")
            {
                return "None";
            }
            imageName = Path.GetFileName(oldUri);
            var dir = Path.GetDirectoryName(FileName);
            var path = Path.Combine(dir + "\\pictures", imageName);
            if (!File.Exists(path))
                return "None";
            else
                return path;
        }

        /// <summary>
        /// Runs of spaces are collapsed before splitting, so with a space separator "R1   10  20"
        /// yields R1, 10 and 20; leading or trailing spaces are not trimmed and give an empty first
        /// or last field.
        /// </summary>
        public Queue<String> splitToListMNT(String line)
        {
            // One Replace pass turns four spaces into two, so the loop repeats until no double
            // space remains.
            while (line.IndexOf("  ") != -1)
                line = line.Replace("  ", " ");
            String[] separators = { Prefs.PrefsInstance.Separator };
            String[] splitted = line.Split(separators, System.StringSplitOptions.None);
            return new Queue<String>(splitted);
        }

        /// <summary>
        /// Same collapsing as splitToListMNT, then Trim drops edge spaces: " R1  10 " becomes "R1
        /// 10" and yields R1 and 10 with no empty fields.
        /// </summary>
        private String[] splitToArrayMNT(String line)
        {
            while (line.IndexOf("  ") != -1)
                line = line.Replace("  ", " ");
            String[] separators = { Prefs.PrefsInstance.Separator };
            String[] splitted = line.Trim().Split(separators, System.StringSplitOptions.None);
            return splitted;
        }

        /// <summary>
        /// The extension is added only if ".txt" appears nowhere in the name: "report" becomes
        /// "report.txt", while "a.txt.bak" is kept as is.
        /// </summary>
        public void SaveFile(String filename)
        {
            if (filename.IndexOf(".txt") == -1)
                filename += ".txt";
            int counter = 0;
            List<String> writer = new List<String>();
            for (int j = 0; j < Components.Length; j++)
            {
                while (counter < Components[j].Count)
                {
                    Component component = Components[j].ElementAt(counter);
                    // Empty or null text fields are replaced with "None" on the component itself,
                    // so the in-memory data changes as it is saved.
                    if (component.Name == null)
                        component.Name = "None";
                    if (component.Value == null)
                        component.Value = "None";
                    if (component.Package == null)
                        component.Package = "None";
                    if (component.Name.Equals(""))
                        component.Name = "None";
                    if (component.Value.Equals(""))
                        component.Value = "None";
                    if (component.Package.Equals(""))
                        component.Package = "None";
                    if (component.ImageUri == null)
                        component.ImageUri = "None";
                    if (component.ImageUri.Equals(""))
                        component.ImageUri = "None";
                    // Writes fourteen pipe-separated fields per component, the delimiter the
                    // project reader splits on; pipes inside the note become spaces so they cannot
                    // shift later fields, and numbers follow the current culture's format.
                    String towrite = component.Name + "|" + component.XCoord.ToString() + "|" + component.YCoord.ToString() + "|" + component.Rotation.ToString() + "|" + component.Value + "|" + component.Package + "|" + component.WrongNote.Replace('|', ' ') + "|" + component.IsWrong.ToString() + "|" + component.IsFidRef.ToString() + "|" + component.ImageUri + "|" + component.Board.ToString() + "|" + component.CompareStatus + "|" + component.GrayscaleSimilarityScore.ToString() + "|" + component.HueSimilarityScore.ToString();
                    writer.Add(towrite);
                    counter++;
                }
                counter = 0;
            }
            // DirectoryNotFoundException derives from IOException, so its handler must come before
            // the general IOException one; both rethrow as new exceptions.
            try
            {
                File.WriteAllLines(filename, writer);
            }
            catch (DirectoryNotFoundException)
            {
                // Let the user know that the directory they have entered does not exist.
                throw new DirectoryNotFoundException();
            }
            catch (IOException e)
            {
                System.Diagnostics.Debug.WriteLine("The process failed: {0}", e.ToString());
                throw new IOException();
            }
            // Sets the name on the loaded file directly, so no FileName change notification is
            // raised.
            fileLoaded.FileName = filename;
        }

        /// <summary>
        /// Writes a pipe-separated report with a header row; unlike SaveFile it omits the picture
        /// path and compare status, does not catch write errors, and does not record the saved
        /// name.
        /// </summary>
        public void SaveFileCsv(String filename)
        {
            if (filename.IndexOf(".csv") == -1)
                filename += ".csv";
            int counter = 0;
            List<String> writer = new List<String>();
            // The header lists twelve fields in the same order as each data row below.
            String header = "Name|X Axis|Y Axis|Rotation|Value|Package|Notes|Is Wrong|Is Fiducial|Board No.|GrayScale Similarity Score|Hue Similarity Score";
            writer.Add(header);
            for (int j = 0; j < Components.Length; j++)
            {
                while (counter < Components[j].Count)
                {
                    Component component = Components[j].ElementAt(counter);
                    if (component.Name == null)
                        component.Name = "None";
                    if (component.Value == null)
                        component.Value = "None";
                    if (component.Package == null)
                        component.Package = "None";
                    if (component.Name.Equals(""))
                        component.Name = "None";
                    if (component.Value.Equals(""))
                        component.Value = "None";
                    if (component.Package.Equals(""))
                        component.Package = "None";
                    String towrite = component.Name + "|" + component.XCoord.ToString() + "|" + component.YCoord.ToString() + "|" + component.Rotation.ToString() + "|" + component.Value + "|" + component.Package + "|" + component.WrongNote.Replace('|', ' ') + "|" + component.IsWrong.ToString() + "|" + component.IsFidRef.ToString() + "|" + component.Board.ToString() + "|" + component.GrayscaleSimilarityScore.ToString() + "|" + component.HueSimilarityScore.ToString();
                    writer.Add(towrite);
                    counter++;
                }
                counter = 0;
            }
            File.WriteAllLines(filename, writer);
        }

        /// <summary>
        /// Same format as SaveFile, but only components marked wrong are written; with no wrong
        /// components the file is created empty.
        /// </summary>
        public void SaveFileErrors(String filename)
        {
            if (filename.IndexOf(".txt") == -1)
                filename += ".txt";
            int counter = 0;
            List<String> writer = new List<String>();
            for (int j = 0; j < Components.Length; j++)
            {
                while (counter < Components[j].Count)
                {
                    Component component = Components[j].ElementAt(counter);
                    // Skipped components are not normalised, so their empty fields stay as they
                    // are.
                    if (!component.IsWrong)
                    {
                        counter++;
                        continue;
                    }
                    if (component.Name == null)
                        component.Name = "None";
                    if (component.Value == null)
                        component.Value = "None";
                    if (component.Package == null)
                        component.Package = "None";
                    if (component.Name.Equals(""))
                        component.Name = "None";
                    if (component.Value.Equals(""))
                        component.Value = "None";
                    if (component.Package.Equals(""))
                        component.Package = "None";
                    if (component.ImageUri == null)
                        component.ImageUri = "None";
                    if (component.ImageUri.Equals(""))
                        component.ImageUri = "None";
                    String towrite = component.Name + "|" + component.XCoord.ToString() + "|" + component.YCoord.ToString() + "|" + component.Rotation.ToString() + "|" + component.Value + "|" + component.Package + "|" + component.WrongNote.Replace('|', ' ') + "|" + component.IsWrong.ToString() + "|" + component.IsFidRef.ToString() + "|" + component.ImageUri + "|" + component.Board.ToString() + "|" + component.CompareStatus + "|" + component.GrayscaleSimilarityScore.ToString() + "|" + component.HueSimilarityScore.ToString();
                    writer.Add(towrite);
                    counter++;
                }
                counter = 0;
            }
            try
            {
                File.WriteAllLines(filename, writer);
            }
            catch (DirectoryNotFoundException)
            {
                // Let the user know that the directory they have entered does not exist.
                throw new DirectoryNotFoundException();
            }
            catch (IOException e)
            {
                System.Diagnostics.Debug.WriteLine("The process failed: {0}", e.ToString());
                throw new IOException();
            }
            // After this, the loaded file's name points at the errors file rather than the source
            // file.
            fileLoaded.FileName = filename;
        }

        /// <summary>
        /// Same report as the other SaveFileCsv, with an operator and batch row added after each
        /// board's rows.
        /// </summary>
        internal void SaveFileCsv(string filename, string operatore, string batch)
        {
            if (filename.IndexOf(".csv") == -1)
                filename += ".csv";
            int counter = 0;
            List<String> writer = new List<String>();
            String header = "Name|X Axis|Y Axis|Rotation|Value|Package|Notes|Is Wrong|Is Fiducial|Board No.|GrayScale Similarity Score|Hue Similarity Score";
            writer.Add(header);
            for (int j = 0; j < Components.Length; j++)
            {
                while (counter < Components[j].Count)
                {
                    Component component = Components[j].ElementAt(counter);
                    if (component.Name == null)
                        component.Name = "None";
                    if (component.Value == null)
                        component.Value = "None";
                    if (component.Package == null)
                        component.Package = "None";
                    if (component.Name.Equals(""))
                        component.Name = "None";
                    if (component.Value.Equals(""))
                        component.Value = "None";
                    if (component.Package.Equals(""))
                        component.Package = "None";
                    String towrite = component.Name + "|" + component.XCoord.ToString() + "|" + component.YCoord.ToString() + "|" + component.Rotation.ToString() + "|" + component.Value + "|" + component.Package + "|" + component.WrongNote.Replace('|', ' ') + "|" + component.IsWrong.ToString() + "|" + component.IsFidRef.ToString() + "|" + component.Board.ToString() + "|" + component.GrayscaleSimilarityScore.ToString() + "|" + component.HueSimilarityScore.ToString();
                    writer.Add(towrite);
                    counter++;
                }
                // The closing row is added once per board: two boards give header, board 0 rows,
                // closing row, board 1 rows, closing row.
                string closingUpRow = "Operator|" + operatore + "|Batch|" + batch;
                writer.Add(closingUpRow);
                counter = 0;
            }
            File.WriteAllLines(filename, writer);
        }

        /// <summary>
        /// Turns each board's coordinates in place by that board's angle, so calling it twice with
        /// 90 turns a board by 180 in total.
        /// </summary>
        public void ApplyRotations(List<double> boardRotations)
        {
            this.Rotations = boardRotations;
            this.areBoardsRotated = false;

            // Records whether any board has a nonzero angle, which getAreBoardRotated reports
            // afterwards.
            foreach (double rot in boardRotations)
                if (rot != 0)
                    this.areBoardsRotated = true;

            // Boards are indexed by list position, so Components needs at least as many slots as
            // there are angles.
            for (int i = 0; i < boardRotations.Count; i++)
                for (int j = 0; j < Components[i].Count; j++)
                {
                    // Angles are matched exactly; anything other than 0, 90, 180 or 270 leaves the
                    // coordinates unchanged.
                    switch (boardRotations[i])
                    {
                        case 0d:
                            break;
                        // For example (3, 5) becomes (5, -3).
                        case 90d:
                            // (x, y) -> (y, -x)
                            double tempx = -Components[i][j].XCoord;
                            Components[i][j].XCoord = Components[i][j].YCoord;
                            Components[i][j].YCoord = (tempx);
                            break;
                        case 180d:
                            // (x, y) -> (-x, -y)
                            Components[i][j].XCoord = -Components[i][j].XCoord;
                            Components[i][j].YCoord = -Components[i][j].YCoord;
                            break;
                        // For example (3, 5) becomes (-5, 3).
                        case 270d:
                            // (x, y) -> (-y, x)
                            double tempy = Components[i][j].XCoord;
                            Components[i][j].XCoord = -Components[i][j].YCoord;
                            Components[i][j].YCoord = tempy;
                            break;
                        default:
                            break;
                    }
                    // Fiducial coordinates are copied after rotation, even when the angle is 0,
                    // into slots indexed by the component's own board number.
                    if ( Components[i][j].IsFidRef )
                    {
                        ViewModelSerial.ViewModelSerialInstance.FiducialsX[Components[i][j].Board] = Components[i][j].XCoord;
                        ViewModelSerial.ViewModelSerialInstance.FiducialsY[Components[i][j].Board] = Components[i][j].YCoord;
                    }
                }
        }

        /// <summary>
        /// True after ApplyRotations if any board angle was nonzero; false from construction until
        /// then.
        /// </summary>
        public bool getAreBoardRotated()
        {
            return areBoardsRotated;
        }

        #region errorswarnings
        protected virtual void LoadingError(GenericEventArgs e)
        {
            // Copying the delegate first means a subscriber leaving between the null check and the
            // call cannot cause a null invocation.
            EventHandler<GenericEventArgs> handler = OnLoadingError;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void LoadingWarning(GenericEventArgs e)
        {
            EventHandler<GenericEventArgs> handler = OnLoadingWarning;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion
    }
}

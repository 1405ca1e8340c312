/*
 * Saves and opens project archives (.vspj), usually on worker threads. A save builds a hidden
 * working folder next to the archive path and copies component pictures into its pictures
 * subfolder. It then writes the component list as a text file and the project details as
 * info\projectinfo.json, and zips the folder's contents into the archive. ExportErrors does the
 * same for components marked wrong only. Opening wipes and re-extracts that folder, pushes the
 * JSON into the shared ViewModelSerial, ViewModelFile and Utility singletons, then loads
 * components from the text file. Progress, completion and errors are reported through events.
 */
using DirectShowLib;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows.Media.Imaging;

namespace Visio
{
    public class AutoUpdateProject : BaseINPC
    {
        /// <summary>
        /// The events are raised on whatever thread runs the save or open. When the StartThread
        /// methods are used, that is a new thread, so handlers that touch WPF controls need the
        /// dispatcher.
        /// </summary>
        public event EventHandler<double> OnProgressUpdate;
        public event EventHandler OnSaveCompleted;
        public event EventHandler OnOpenCompleted;
        public event EventHandler<GenericEventArgs> OnLoadingError;
        public event EventHandler<GenericEventArgs> OnSaveError;

        private Thread threadSaveProject, threadExportErrors;
        private string filePath;
        private string tmpFolder;
        private string batch;
        private string operatore;

        /// <summary>
        /// FilePath, PicturePathList and TmpFolder only store values and raise no change
        /// notification, unlike ProjectInfoInstance, Operatore and Batch.
        /// </summary>
        public string FilePath
        {
            get => filePath;
            set
            {
                filePath = value;
            }
        }

        private Dictionary<string, Bitmap> picturePathList;

        public Dictionary<string, Bitmap> PicturePathList
        {
            get => picturePathList;
            set
            {
                picturePathList = value;
            }
        }

        /// <summary>
        /// Filled in place by FillDetails on save, but replaced as a whole by the deserialized
        /// object on open.
        /// </summary>
        private ProjectInfo projectInfoInstance;

        public ProjectInfo ProjectInfoInstance
        {
            get => projectInfoInstance;
            set
            {
                projectInfoInstance = value;
                NotifyPropertyChanged("ProjectInfoInstance");
            }
        }

        public string TmpFolder
        {
            get
            {
                return tmpFolder;
            }

            set
            {
                tmpFolder = value;
            }
        }

        public string Operatore
        {
            get => operatore;
            set
            {
                operatore = value;
                NotifyPropertyChanged("Operatore");
            }
        }

        public string Batch
        {
            get => batch;
            set
            {
                batch = value;
                NotifyPropertyChanged("Batch");
            }
        }

        public AutoResetEvent autoResetSaving;
        /// <summary>
        /// Starts with an empty ProjectInfo, so GetProjectName works before any open and falls back
        /// to the timestamp form while Name is null.
        /// </summary>
        public AutoUpdateProject()
        {
            ProjectInfoInstance = new ProjectInfo();
            picturePathList = new Dictionary<string, Bitmap>();
        }

        /// <summary>
        /// Returns at once. The result is reported only through OnSaveCompleted or OnSaveError. The
        /// thread is a foreground thread, so the process stays alive until the save ends.
        /// </summary>
        public void StartThreadSaveProject(string newPath, string originalFilePath, string operatore, string batch)
        {
            //run thread

            threadSaveProject = new Thread(() => SaveProject(newPath, originalFilePath, operatore, batch));
            threadSaveProject.Start();
        }

        /// <summary>
        /// Same pattern as StartThreadSaveProject, with the same completion and error events.
        /// </summary>
        public void StartThreadExportErrors(string newPath, string originalFilePath, string operatore, string batch)
        {
            //run thread

            threadExportErrors = new Thread(() => ExportErrors(newPath, originalFilePath, operatore, batch));
            threadExportErrors.Start();
        }

        /// <summary>
        /// The order matters. The folder must exist before pictures are copied into it. The old
        /// picture folder is removed only after copying. The text and JSON files must be written
        /// before the folder is zipped. IsSaving stays true for the whole run and is cleared on
        /// both success and failure.
        /// </summary>
        public void SaveProject(string newPath, string originalFilePath, string operatore, string batch, int duplicateNumber = 0)
        {
            try
            {

                ViewModelFile.ViewModelFileInstance.IsSaving = true;
                double updateProgress = 0;
                // Removes the extension to name the working folder. For example, "dir\proj.vspj"
                // gives "dir\proj". A path without ".vspj" is used unchanged.
                string actualFolder = newPath.Replace(".vspj", "");
                string fileName = Path.GetFileNameWithoutExtension(newPath);
                // A folder kept from an earlier save or open of this project is reused.
                setupFolder(actualFolder);
                string pictureUri = recalcPictureUri(actualFolder);

                //eliminazione di eventuali immagini precedenti
                ProgressUpdate(20);
                // Runs only after the copy, because it deletes the folder the pictures came from.
                // If that folder is a pictures folder, its parent project folder goes too. An
                // empty result, as when every picture is already in this project, deletes nothing.
                if (Path.GetFileName(pictureUri).Equals("pictures"))
                {
                    deleteDirectory(Path.GetDirectoryName(pictureUri));
                }
                else
                {
                    deleteDirectory(pictureUri);
                }

                // Writes the component list at the top level of the working folder. OpenProject
                // later reads it back as the first top-level file of the extracted archive.
                ViewModelFile.ViewModelFileInstance.SaveFile(Path.Combine(actualFolder, fileName + ".txt"));

                ProjectInfoInstance.Name = Path.GetFileNameWithoutExtension(newPath);


                // A save always records the two flags as true, whereas ExportErrors passes the
                // current FidSet and ZeroSet values.
                ProjectInfoInstance.FillDetails(fileName, operatore, batch,
                    ViewModelSerial.ViewModelSerialInstance.FiducialsX, ViewModelSerial.ViewModelSerialInstance.FiducialsY,
                    ViewModelSerial.ViewModelSerialInstance.ZeroesX, ViewModelSerial.ViewModelSerialInstance.ZeroesY,
                    ViewModelFile.ViewModelFileInstance.NBoardsX, ViewModelFile.ViewModelFileInstance.NBoardsY,
                    true, true,
                    ViewModelSerial.ViewModelSerialInstance.BoardSize);

                // Mirrors batch and operator into the Utility singleton, matching what
                // InitProjectParameters does on open.
                Utility.UtilityInstance.Batch = batch;
                Utility.UtilityInstance.Operatore = operatore;

                updateProgress = 83;
                ProgressUpdate(updateProgress);
                string jsonObj = JsonConvert.SerializeObject(ProjectInfoInstance);
                // The info subfolder is guaranteed by setupFolder, so the write does not fail for
                // a missing folder.
                File.WriteAllText(Path.Combine(actualFolder, @"info\projectinfo.json"), jsonObj);
                updateProgress = 87;
                ProgressUpdate(updateProgress);

                // Places the archive beside the working folder: "dir\proj" becomes
                // "dir\proj.vspj".
                string newZipPath = Path.Combine(Path.GetDirectoryName(actualFolder), fileName + ".vspj");
                // ZipFile.CreateFromDirectory throws when the target file exists, so an earlier
                // archive is deleted first.
                if (File.Exists(newZipPath))
                {
                    File.Delete(newZipPath);
                }
                updateProgress = 90;
                ProgressUpdate(updateProgress);
                //compressione di actualfolder in .vspj
                ZipFile.CreateFromDirectory(actualFolder, newZipPath);
                // The archive holds the folder's contents without the folder itself as root:
                // pictures\, info\ and the .txt sit at the top. The working folder is kept and
                // handed to TempFileManager.
                TempFileManager.AggiungiCartella(actualFolder);
                updateProgress = 100;
                ProgressUpdate(updateProgress);
                ViewModelFile.ViewModelFileInstance.IsSaving = false;
                SaveCompleted();
            }
            catch (Exception ex)
            {
                // Any failure ends here. Files already written and ImageUri values already changed
                // are not rolled back.
                GenericEventArgs e = new GenericEventArgs();
                e.Messages.Enqueue("Error while saving the project: " + ex.Message);
                OnSaveError(this, e);
                ViewModelFile.ViewModelFileInstance.IsSaving = false;
            }
        }


        /// <summary>
        /// Walks every board's component collection. Each component with a picture gets a copy
        /// inside the project's pictures folder, and its ImageUri is pointed at the copy. "None"
        /// marks a component without a picture. Returns the source folder of the last picture
        /// copied, or "" when nothing was copied. For example, if the pictures came from
        /// "tmp\old\pictures", it returns that path and SaveProject deletes "tmp\old".
        /// </summary>
        private string recalcPictureUri(string folder)
        {
            string squarePicturesFolder = Path.Combine(folder, @"pictures");
            string pictureUri = "";

            for (int i = 0; i < ViewModelFile.ViewModelFileInstance.Components.Length; i++)
            {
                foreach (Component c in ViewModelFile.ViewModelFileInstance.Components[i])
                {
                    if (c.ImageUri.Equals("None"))
                    {
                        continue;
                    }

                    string newFilePath = Path.Combine(squarePicturesFolder, Path.GetFileName(c.ImageUri));
                    // A picture already in this folder, from an earlier save to the same path, stays.
                    if (newFilePath == c.ImageUri) continue;
                    pictureUri = Path.GetDirectoryName(c.ImageUri);
                    // Overwrites a same-named file. Re-pointing ImageUri afterwards is what lets
                    // the caller delete the source folder.
                    File.Copy(c.ImageUri, newFilePath, true);
                    c.ImageUri = newFilePath;
                }

            }

            return pictureUri;
        }
        /// <summary>
        /// Follows SaveProject, with three differences. Only components with IsWrong set are copied
        /// and written, through SaveFileErrors. The fiducial and zero flags come from
        /// ViewModelSerial. No 20% step is reported.
        /// </summary>
        public void ExportErrors(string newPath, string originalFilePath, string operatore, string batch, int duplicateNumber = 0)
        {
            try
            {
                ViewModelFile.ViewModelFileInstance.IsSaving = true;
                double updateProgress = 0;
                string actualFolder = newPath.Replace(".vspj", "");
                string fileName = Path.GetFileNameWithoutExtension(newPath);
                setupFolder(actualFolder);


                // Copies pictures only for wrong components; the others keep their current
                // ImageUri.
                string pictureUri = recalcPictureUriWrongComponents(actualFolder);
                // Parts that are not exported still show their pictures, so their folder stays.
                if (ViewModelFile.ViewModelFileInstance.Components.Any(b => b.Any(c => !c.IsWrong && Path.GetDirectoryName(c.ImageUri) == pictureUri))) pictureUri = "";

                //eliminazione di eventuali immagini precedenti
                if (Path.GetFileName(pictureUri).Equals("pictures"))
                {
                    deleteDirectory(Path.GetDirectoryName(pictureUri));
                }
                else
                {
                    deleteDirectory(pictureUri);
                }
                // Writes the error list in place of the full component list, under the same file
                // name the open path reads.
                ViewModelFile.ViewModelFileInstance.SaveFileErrors(Path.Combine(actualFolder, fileName + ".txt"));

                ProjectInfoInstance.Name = Path.GetFileNameWithoutExtension(newPath);


                ProjectInfoInstance.FillDetails(fileName, operatore, batch,
                    ViewModelSerial.ViewModelSerialInstance.FiducialsX, ViewModelSerial.ViewModelSerialInstance.FiducialsY,
                    ViewModelSerial.ViewModelSerialInstance.ZeroesX, ViewModelSerial.ViewModelSerialInstance.ZeroesY,
                    ViewModelFile.ViewModelFileInstance.NBoardsX, ViewModelFile.ViewModelFileInstance.NBoardsY,
                     ViewModelSerial.ViewModelSerialInstance.FidSet, ViewModelSerial.ViewModelSerialInstance.ZeroSet,
                     ViewModelSerial.ViewModelSerialInstance.BoardSize);

                Utility.UtilityInstance.Batch = batch;
                Utility.UtilityInstance.Operatore = operatore;

                updateProgress = 83;
                OnProgressUpdate(this, updateProgress);
                //scrivo il file projectinfo.json
                string jsonObj = JsonConvert.SerializeObject(ProjectInfoInstance);
                File.WriteAllText(Path.Combine(actualFolder, @"info\projectinfo.json"), jsonObj);
                updateProgress = 87;
                OnProgressUpdate(this, updateProgress);

                string newZipPath = Path.Combine(Path.GetDirectoryName(actualFolder), fileName + ".vspj");
                if (File.Exists(newZipPath))
                {
                    File.Delete(newZipPath);
                }
                updateProgress = 90;
                OnProgressUpdate(this, updateProgress);
                //compressione di actualfolder in .vspj
                ZipFile.CreateFromDirectory(actualFolder, newZipPath);
                TempFileManager.AggiungiCartella(actualFolder);
                updateProgress = 100;
                OnProgressUpdate(this, updateProgress);
                ViewModelFile.ViewModelFileInstance.IsSaving = false;
                OnSaveCompleted(this, null);
            }
            catch (Exception ex)
            {
                GenericEventArgs e = new GenericEventArgs();
                e.Messages.Enqueue("Error while saving the project: " + ex.Message);
                OnSaveError(this, e);
                ViewModelFile.ViewModelFileInstance.IsSaving = false;
            }
        }


        /// <summary>
        /// Same copy and return rules as recalcPictureUri, except that components whose IsWrong is
        /// false are skipped entirely.
        /// </summary>
        private string recalcPictureUriWrongComponents(string folder)
        {
            string squarePicturesFolder = Path.Combine(folder, @"pictures");
            string pictureUri = "";

            for (int i = 0; i < ViewModelFile.ViewModelFileInstance.Components.Length; i++)
            {
                foreach (Component c in ViewModelFile.ViewModelFileInstance.Components[i])
                {
                    if (!c.IsWrong) continue;
                    if (c.ImageUri.Equals("None"))
                    {
                        //deve avere immagini
                        continue;
                    }

                    string newFilePath = Path.Combine(squarePicturesFolder, Path.GetFileName(c.ImageUri));
                    // A picture already in this folder, from an earlier save to the same path, stays.
                    if (newFilePath == c.ImageUri) continue;
                    pictureUri = Path.GetDirectoryName(c.ImageUri);
                    File.Copy(c.ImageUri, newFilePath, true);
                    c.ImageUri = newFilePath;

                }
            }

            return pictureUri;
        }

        /// <summary>
        /// Creates a hidden working folder with pictures and info subfolders. An existing folder,
        /// kept from an earlier save or open of the same project, is reused and not cleared.
        /// </summary>
        private void setupFolder(string folder)
        {
            if (!Directory.Exists(folder))
            {
                DirectoryInfo s = Directory.CreateDirectory(folder);
                // The hidden attribute is applied only when the folder is newly made.
                s.Attributes = FileAttributes.Hidden | FileAttributes.Directory;
            }
            // CreateDirectory does nothing for an existing folder, so these two lines run safely
            // on every call.
            Directory.CreateDirectory(folder + @"\pictures");
            Directory.CreateDirectory(folder + @"\info");
        }

        /// <summary>
        /// Joins the name and both coordinates with commas removed. For example, Name "R1" with X
        /// printed as "12,5" and Y as "3" gives "R11253".
        /// </summary>
        private string getPictureName(Component c)
        {
            return c.Name + c.XCoord.ToString().Replace(",", string.Empty) + c.YCoord.ToString().Replace(",", string.Empty);
        }

        /// <summary>
        /// Deletes depth-first. Each file's attributes are reset to Normal first, so read-only or
        /// hidden files can be removed. A missing folder, including "", returns quietly. A failing
        /// File.Delete propagates to the caller. A failing final Directory.Delete is swallowed and
        /// leaves the folder in place.
        /// </summary>
        private void deleteDirectory(string oldDir)
        {
            if (!Directory.Exists(oldDir))
                return;

            string[] files = Directory.GetFiles(oldDir);
            string[] dirs = Directory.GetDirectories(oldDir);

            foreach (string file in files)
            {
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }

            foreach (string dir in dirs)
            {
                deleteDirectory(dir);
            }

            try
            {
                Directory.Delete(oldDir, false);
            }
            catch (Exception) { }
        }
        /// <summary>
        /// The thread is held only in a local variable. The outcome arrives through OnOpenCompleted
        /// or OnLoadingError.
        /// </summary>
        public void StartThreadOpenProject(string path, Infos informations)
        {
            Thread threadOpenProject = new Thread(() => OpenProject(path, informations));
            threadOpenProject.Start();
        }

        /// <summary>
        /// Progress runs 10, 15, 50, 90, 100. On any failure, the extracted folder is removed and
        /// OnLoadingError carries the message.
        /// </summary>
        public void OpenProject(string path, Infos informations)
        {

            string actualFolder = path.Replace(".vspj", "");

            try
            {
                TempFileManager.EliminaCartelle();
                //controllo se c'è già la cartella
                if (Directory.Exists(actualFolder))
                {
                    // ZipFile.ExtractToDirectory throws if an extracted file already exists, so
                    // any leftover working folder is wiped before the archive is extracted.
                    deleteDirectory(actualFolder);
                }

                DirectoryInfo s = Directory.CreateDirectory(actualFolder);
                s.Attributes = FileAttributes.Hidden | FileAttributes.Directory;


                OnProgressUpdate(this, 10);
                ZipFile.ExtractToDirectory(path, actualFolder);
                OnProgressUpdate(this, 15);
                // Lists top-level files only. In archives written by this class, that is the
                // single .txt component list, passed on as filesEntries[0]. An archive with no
                // top-level file makes that index throw and lands in the catch.
                string[] filesEntries = Directory.GetFiles(actualFolder);
                string jsonFolder = actualFolder + @"\info\projectinfo.json";
                string jsonObj = File.ReadAllText(jsonFolder);
                ProjectInfoInstance = JsonConvert.DeserializeObject<ProjectInfo>(jsonObj);
                // Board counts, zeroes and fiducials reach the singletons before the component
                // list is loaded.
                InitProjectParameters();
                OnProgressUpdate(this, 50);

                //setup delle componenti
                ViewModelFile.ViewModelFileInstance.AutoUpdateProjectOpen(filesEntries[0]);
                // FiducialsX is null when the JSON had no fiducial lists. The lists are then
                // rebuilt from the components, which is why this check follows the component load.
                if (ViewModelSerial.ViewModelSerialInstance.FiducialsX == null) reinserisciFiducials();
                TempFileManager.AggiungiCartella(actualFolder);
                OnProgressUpdate(this, 90);
                informations.LoadProject(path);
                OnProgressUpdate(this, 100);
                OnOpenCompleted(this, null);
            }
            catch (Exception ex)
            {
                // Removes the half-extracted copy. Singleton values already set by
                // InitProjectParameters are not restored.
                deleteDirectory(actualFolder);
                GenericEventArgs e = new GenericEventArgs();
                e.Messages.Enqueue("Error while opening the project: " + ex.Message);
                LoadingError(e);
            }
        }

        /// <summary>
        /// Builds fresh lists from every IsFidRef component across all boards, in visiting order,
        /// so FiducialsX[i] pairs with FiducialsY[i].
        /// </summary>
        private void reinserisciFiducials()
        {
            ViewModelSerial.ViewModelSerialInstance.FiducialsX = new List<double>();
            ViewModelSerial.ViewModelSerialInstance.FiducialsY = new List<double>();
            foreach (var v in ViewModelFile.ViewModelFileInstance.Components)
            {
                foreach (Component c in v)
                if(c.IsFidRef)
                {
                    ViewModelSerial.ViewModelSerialInstance.FiducialsX.Add(c.XCoord);
                    ViewModelSerial.ViewModelSerialInstance.FiducialsY.Add(c.YCoord);
                }
            }
        }

        /// <summary>
        /// BitmapCacheOption.OnLoad decodes the whole file at EndInit, so the file is not held open
        /// afterwards. Freeze lets an image created on a worker thread be used on the UI thread.
        /// </summary>
        private BitmapImage BitmapFromUri(Uri source)
        {
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = source;
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.EndInit();
            bitmap.Freeze();
            return bitmap;
        }
        /// <summary>
        /// Looks only at the first board's components. A component whose
        /// "&lt;getPictureName&gt;.jpeg" file is missing is skipped without any progress report.
        /// </summary>
        private void loadPictures(string folder)
        {
            //carico le immagini delle componenti
            double prog = 0;
            for (int c = 0; c < ViewModelFile.ViewModelFileInstance.Components[0].Count; c++)
            {
                var comp = ViewModelFile.ViewModelFileInstance.Components[0].ElementAt(c);
                string picName = Path.Combine(folder, getPictureName(comp) + ".jpeg");
                if (!File.Exists(picName))
                {
                    continue;
                }
                // Path.Combine returns picName unchanged when it is already rooted, as happens for
                // an absolute folder.
                comp.ComponentPicture = BitmapFromUri(new Uri(Path.Combine(folder, picName)));
                // Uses integer arithmetic before it is added to prog. With 10 components, c = 3
                // adds 3 * 95 / 10 = 28. The value sent is prog plus 50.
                prog += c * 95 / ViewModelFile.ViewModelFileInstance.Components[0].Count;
                OnProgressUpdate(this, prog + 50);

            }
        }

        /// <summary>
        /// Copies the loaded project info into the singletons. ZeroesX and ZeroesY must each hold
        /// at least one value; an empty list makes the [0] index throw into OpenProject's catch.
        /// </summary>
        private void InitProjectParameters()
        {
            ViewModelSerial.ViewModelSerialInstance.FidX = ProjectInfoInstance.FidX;
            ViewModelSerial.ViewModelSerialInstance.FidY = ProjectInfoInstance.FidY;
            ViewModelSerial.ViewModelSerialInstance.ZeroesX = ProjectInfoInstance.ZeroesX;
            ViewModelSerial.ViewModelSerialInstance.ZeroesY = ProjectInfoInstance.ZeroesY;
            ViewModelSerial.ViewModelSerialInstance.ZeroX = projectInfoInstance.ZeroesX[0];
            ViewModelSerial.ViewModelSerialInstance.ZeroY = ProjectInfoInstance.ZeroesY[0];
            // Both flags are marked set on every open, whatever the saved flags were.
            ViewModelSerial.ViewModelSerialInstance.FidSet = true;
            ViewModelSerial.ViewModelSerialInstance.ZeroSet = true;
            ViewModelFile.ViewModelFileInstance.NBoardsY = ProjectInfoInstance.NBoardsY;
            ViewModelFile.ViewModelFileInstance.NBoardsX = ProjectInfoInstance.NBoardsX;
            ViewModelSerial.ViewModelSerialInstance.FiducialsX = ProjectInfoInstance.FiducialsX;
            ViewModelSerial.ViewModelSerialInstance.FiducialsY = ProjectInfoInstance.FiducialsY;
            ViewModelSerial.ViewModelSerialInstance.BoardSize = new System.Windows.Size(projectInfoInstance.BoardWidth, projectInfoInstance.BoardHeight);
            // Only ever sets IsMultiple to true. For example, 2 by 3 boards gives 6 and turns it
            // on, while a 1 by 1 project leaves the current value as it is.
            if (ProjectInfoInstance.NBoardsX * ProjectInfoInstance.NBoardsY > 1)
            {
                ViewModelFile.ViewModelFileInstance.IsMultiple = true;
            }

            Utility.UtilityInstance.Operatore = ProjectInfoInstance.Operatore;
            Utility.UtilityInstance.Batch = ProjectInfoInstance.Batch;
        }

        public string GetProjectNameTimestamp()
        {
            // Each part is appended with its plain ToString, so a month of 3 adds one digit and a
            // month of 11 adds two.
            string name = ProjectInfoInstance.Timestamp.Year.ToString() +
            ProjectInfoInstance.Timestamp.Month.ToString() +
            ProjectInfoInstance.Timestamp.Day.ToString() +
            ProjectInfoInstance.Timestamp.Hour.ToString() +
            ProjectInfoInstance.Timestamp.Minute.ToString() +
            ProjectInfoInstance.Timestamp.Second.ToString();
            return name;
        }
        /// <summary>
        /// Also stores the moment in the project info, so GetProjectNameTimestamp later returns the
        /// same string.
        /// </summary>
        public string getCurrentTimestamp()
        {
            DateTime ts = DateTime.Now;
            projectInfoInstance.Timestamp = ts;
            string name = ts.Year.ToString() +
            ts.Month.ToString() +
            ts.Day.ToString() +
            ts.Hour.ToString() +
            ts.Minute.ToString() +
            ts.Second.ToString();
            return name;
        }
        public string GetProjectName()
        {
            // Uses the stored name when it is non-empty. A null or empty name yields the timestamp
            // form instead.
            if (ProjectInfoInstance.Name == null || projectInfoInstance.Name=="") return GetProjectNameTimestamp();
            else return ProjectInfoInstance.Name;
        }

        /// <summary>
        /// These wrappers skip the raise when no handler is attached.
        /// </summary>
        protected virtual void ProgressUpdate(double e)
        {
            OnProgressUpdate?.Invoke(this, e);
        }

        protected virtual void SaveCompleted()
        {
            OnSaveCompleted?.Invoke(this, null);
        }

        protected virtual void OpenCompleted()
        {
            OnOpenCompleted?.Invoke(this, null);
        }

        protected virtual void LoadingError(GenericEventArgs e)
        {
            OnLoadingError?.Invoke(this, e);
        }

        protected virtual void SaveError(GenericEventArgs e)
        {
            OnSaveError?.Invoke(this, e);
        }
    }
}

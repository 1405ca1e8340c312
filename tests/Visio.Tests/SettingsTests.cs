/*
 * Checks several settings and helper types. SetupInfo's static values must come back through Save
 * and LoadPrefs, Prefs setters must keep or replace values, and a serial port that fails to open
 * must be refused. JsonInfos counters must follow loading and closing projects, and
 * TempFileManager must delete registered folders. Prefs and Infos are built with
 * GetUninitializedObject, which runs no constructor, so their fields start at default values.
 */
using System.IO;
using System.Runtime.Serialization;
using Visio.ProjectHandling;
using Xunit;

namespace Visio.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void FileSettingsSurviveSaveAndLoad()
        {
            // Every field gets a value different from the one assigned after saving, so a field
            // that LoadPrefs fails to restore breaks the assertion.
            SetupInfo.Separator = ";";
            SetupInfo.Order = "X,Y,N,R,V,P";
            SetupInfo.SkipLines = 2;
            SetupInfo.InvertY = true;
            SetupInfo.BoardNumberX = 3;
            SetupInfo.OpenFileFilter = FileFilter.Rpt;
            SetupInfo.BoardOriginPosition = CadOriginPosition.TopRight;
            Assert.True(SetupInfo.Save());

            SetupInfo.Separator = " ";
            SetupInfo.Order = "N,X,Y,R,V,P";
            SetupInfo.SkipLines = 0;
            SetupInfo.InvertY = false;
            SetupInfo.BoardNumberX = 1;
            SetupInfo.OpenFileFilter = FileFilter.All;
            SetupInfo.BoardOriginPosition = CadOriginPosition.BottomLeft;
            SetupInfo.LoadPrefs();

            // A single tuple comparison checks all seven restored values at once.
            Assert.Equal((";", "X,Y,N,R,V,P", 2, true, 3, FileFilter.Rpt, CadOriginPosition.TopRight),
                (SetupInfo.Separator, SetupInfo.Order, SetupInfo.SkipLines, SetupInfo.InvertY, SetupInfo.BoardNumberX, SetupInfo.OpenFileFilter, SetupInfo.BoardOriginPosition));
        }

        [Fact]
        public void MultipliersAndJogStepKeepValuesInRangeAndStoreOneForOthers()
        {
            // Prefs' constructor needs WPF, which Mono lacks; its fields start at 0 here.
            var prefs = (Prefs)FormatterServices.GetUninitializedObject(typeof(Prefs));
            // Values the setters accept are kept exactly.
            prefs.MultiplierX = 5.335;
            prefs.MultiplierY = 7;
            prefs.JogMovement = 2.5;
            Assert.Equal((5.335, 7.0, 2.5), (prefs.MultiplierX, prefs.MultiplierY, prefs.JogMovement));

            // Each of these reads back as 1.0 afterwards, so 1000, 0.5 and 0.1 are replaced by 1
            // rather than clamped to a nearby bound.
            prefs.MultiplierX = 1000;
            prefs.MultiplierY = 0.5;
            prefs.JogMovement = 0.1;
            Assert.Equal((1.0, 1.0, 1.0), (prefs.MultiplierX, prefs.MultiplierY, prefs.JogMovement));
        }

        [Fact]
        public void APortThatDoesNotOpenIsRefusedAndNoneCountsAsOpen()
        {
            ViewModelSerial serial = ViewModelSerial.ViewModelSerialInstance;

            // A device path that does not exist cannot open, so the call returns false.
            Assert.False(serial.InitSerialControlSelected("/dev/visio-no-such-port"));

            // After the failure no port object is kept, and the error message begins with the path
            // that was tried.
            Assert.Null(serial.Com);
            Assert.StartsWith("Could not open /dev/visio-no-such-port", serial.ErrorMessage);
        }

        [Fact]
        public void ProjectCountersCountSavesOfTheLoadedProjectAndClose()
        {
            // Infos' constructor needs ClickOnce, which Mono lacks; its counters are set here.
            var opened = (Infos)FormatterServices.GetUninitializedObject(typeof(Infos));
            // infos is the same instance that opened holds, so LoadProject below acts on these
            // counters.
            var infos = opened.JsonInfosInstance = new JsonInfos();
            // The first increment records 1 under that name, and LoadedProjectNumbers reports the
            // same 1.
            infos.IncrementProjectNumbers("board.vspj");
            Assert.Equal(1, infos.ProjectNumbers["board.vspj"]);
            Assert.Equal(1, infos.LoadedProjectNumbers);

            infos.CloseProject();
            Assert.False(infos.IsProjectLoaded);
            Assert.Equal(0, infos.LoadedProjectNumbers);

            // The file is loaded by its full path and its count is still 1, so the count is found
            // by file name.
            opened.LoadProject(Path.Combine(Path.GetTempPath(), "board.vspj"));
            Assert.Equal(1, infos.LoadedProjectNumbers);
            // With board.vspj loaded, this increment raises board.vspj's count to 2 and adds no
            // key for other.vspj.
            infos.IncrementProjectNumbers("other.vspj");
            Assert.Equal(2, infos.ProjectNumbers["board.vspj"]);
            Assert.False(infos.ProjectNumbers.ContainsKey("other.vspj"));
        }

        [Fact]
        public void TempFoldersAreRemovedWithNestedAndReadOnlyFiles()
        {
            // A GUID in the folder name keeps separate runs from sharing a folder.
            string root = Path.Combine(Path.GetTempPath(), "visio-temp-" + System.Guid.NewGuid().ToString("N"));
            string nested = Directory.CreateDirectory(Path.Combine(root, "pictures", "old")).FullName;
            File.WriteAllText(Path.Combine(nested, "r1.png"), "x");
            File.WriteAllText(Path.Combine(root, "job.txt"), "x");
            // The read-only flag checks that deletion also removes files with that attribute set.
            File.SetAttributes(Path.Combine(root, "job.txt"), FileAttributes.ReadOnly);

            // The folder is registered first; EliminaCartelle then deletes it along with its
            // subfolder and files.
            TempFileManager.AggiungiCartella(root);
            TempFileManager.EliminaCartelle();

            Assert.False(Directory.Exists(root));
        }
    }
}

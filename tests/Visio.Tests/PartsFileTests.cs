/*
 * Exercises the shared ViewModelFile end to end with real files in a temporary folder: parts files
 * saved and reopened as RPT into panel boards, placement files read by a header order, CSV and
 * error exports, board rotations, a FileMatcher comparison and lookups in a reference Report.
 * BoardsTest gives each test a new folder and resets the board counts and the axis inversion, but
 * any other state set on the shared instances carries over to later tests.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Visio.Tests
{
    /// <summary>
    /// A temporary folder and the shared ViewModelFile set to one board, for the tests below.
    /// </summary>
    public abstract class BoardsTest : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own folder.
        /// </summary>
        internal readonly string dir = Path.Combine(Path.GetTempPath(), "visio-tests-" + Guid.NewGuid().ToString("N"));
        internal readonly ViewModelFile vm = ViewModelFile.ViewModelFileInstance;

        protected BoardsTest()
        {
            Directory.CreateDirectory(dir);
            vm.NBoardsX = vm.NBoardsY = 1;
            // An inversion of 1 keeps coordinates as they are read, while -1 mirrors that axis, as
            // the RPT and placement tests show.
            vm.InvertX = vm.InvertY = 1;
        }

        public void Dispose() => Directory.Delete(dir, true);

        /// <summary>
        /// What the file-settings dialog's OK sets. Prefs' constructor needs WPF, which Mono lacks,
        /// so the shared instance is made without it.
        /// </summary>
        internal static void FileSettings(string separator, string order)
        {
            var prefs = (Prefs)FormatterServices.GetUninitializedObject(typeof(Prefs));
            prefs.Separator = separator;
            prefs.HeaderOrder = order;
            // The Prefs object is made with GetUninitializedObject, so its other fields stay at
            // their defaults, and it is stored in the private static field prefs, which the helper
            // relies on to be what Prefs.PrefsInstance hands to the code under test.
            typeof(Prefs).GetField("prefs", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, prefs);
        }

        /// <summary>
        /// Every part gets rotation 90, value 10k, package 0603 and scores 0.5 and 1.25, and a
        /// wrong part's note holds the file separator | on purpose.
        /// </summary>
        internal static Component Part(string name, double x, double y, int board, bool wrong = false, string image = "None")
        {
            return new Component { Name = name, XCoord = x, YCoord = y, Rotation = 90, Value = "10k", Package = "0603",
                WrongNote = wrong ? "missing | part" : "None", IsWrong = wrong, ImageUri = image, Board = board,
                GrayscaleSimilarityScore = 0.5, HueSimilarityScore = 1.25 };
        }

        internal void LoadBoards(params Component[][] boards)
        {
            vm.Components = boards.Select(b => new ObservableCollection<Component>(b)).ToArray();
        }
    }

    /// <summary>
    /// Saving and reading the parts file and the reports made from it, through ViewModelFile.
    /// </summary>
    public class PartsFileTests : BoardsTest
    {

        [Fact]
        public void SavedFileOpensAsRptIntoEveryPanelBoard()
        {
            LoadBoards(new[] { Part("R1", 1.5, -2.25, 0, wrong: true), Part("C2", 3, 4, 0) });
            string file = Path.Combine(dir, "board.txt");
            vm.SaveFile(file);

            // The file holds one board, and opening it as RPT with a 2 × 2 panel copies its two
            // parts into all four boards, each numbered by its index.
            vm.NBoardsX = 2;
            vm.NBoardsY = 2;
            vm.RptProjectOpen(file);

            Assert.Equal(4, vm.Components.Length);
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(new[] { "R1", "C2" }, vm.Components[i].Select(c => c.Name));
                Component r1 = vm.Components[i][0];
                Assert.Equal(i, r1.Board);
                // The | inside the note does not survive the round trip: it comes back as a space,
                // so missing | part reads missing   part.
                Assert.Equal(new object[] { 1.5, -2.25, 90.0, "10k", "0603", "missing   part", true, false, "None", 0.5, 1.25 },
                    new object[] { r1.XCoord, r1.YCoord, r1.Rotation, r1.Value, r1.Package, r1.WrongNote, r1.IsWrong, r1.IsFidRef, r1.ImageUri, r1.GrayscaleSimilarityScore, r1.HueSimilarityScore });
            }
            Assert.True(vm.IsLoaded);
        }

        [Fact]
        public void RptOpenMirrorsInvertedAxesAndSkipsOtherBoardsLines()
        {
            LoadBoards(new[] { Part("R1", 1.5, -2.25, 0) }, new[] { Part("R9", 7, 7, 1) });
            string file = Path.Combine(dir, "panel.txt");
            vm.SaveFile(file);

            // Only the X axis is mirrored: 1.5 reads -1.5 while -2.25 stays, and R9, saved on
            // board 1, is left out of the single board.
            vm.InvertX = -1;
            vm.RptProjectOpen(file);

            Component r1 = Assert.Single(vm.Components[0]);
            Assert.Equal(-1.5, r1.XCoord);
            Assert.Equal(-2.25, r1.YCoord);
        }

        [Fact]
        public void MalformedReportLineIsReportedOnceAndLeavesEveryBoardEmpty()
        {
            LoadBoards(new[] { Part("R1", 1.5, -2.25, 0) });
            string file = Path.Combine(dir, "broken.txt");
            vm.SaveFile(file);
            // This line is shorter than the saved ones and makes the file malformed.
            File.AppendAllLines(file, new[] { "C2|3|4" });
            var messages = new List<string>();
            EventHandler<GenericEventArgs> report = (s, e) => messages.AddRange(e.Messages);
            vm.NBoardsX = 2;
            vm.OnLoadingError += report;

            vm.RptProjectOpen(file);

            vm.OnLoadingError -= report;
            // Two boards but only one message, and the good R1 line is dropped too: a malformed
            // file leaves every board empty.
            Assert.Equal(new[] { "Formatting Error!" }, messages);
            Assert.Equal(2, vm.Components.Length);
            Assert.All(vm.Components, Assert.Empty);
        }

        [Fact]
        public void BadPlacementLineIsReportedOnceByItsLineInTheFile()
        {
            // "ten" is no number.
            FileSettings(" ", "N,X,Y,R,V,P");
            string file = Path.Combine(dir, "bad.mnt");
            File.WriteAllLines(file, new[] { "header", "", "R1 ten 2 90 10k 0603" });
            var messages = new List<string>();
            EventHandler<GenericEventArgs> report = (s, e) => messages.AddRange(e.Messages);
            vm.SkipLines = 1;
            vm.OnLoadingError += report;

            vm.getComponentsFromMnt(2, file);

            vm.OnLoadingError -= report;
            vm.SkipLines = 0;
            Assert.Equal(new[] { "Could not convert line 3, check the file!" }, messages);
        }

        [Fact]
        public void PlacementFileOpensIntoEveryPanelBoardByTheHeaderOrder()
        {
            FileSettings(" ", "X,Y,N,R,V,P");
            string mnt = Path.Combine(dir, "top.mnt");
            // Runs of spaces and leading spaces still give six columns, which are read in the
            // order X, Y, N, R, V, P.
            File.WriteAllLines(mnt, new[] { "X Y Name Rot Value Package", "  10.5   -2     R1   90    10k   0603", "3      4.25   C2   180   100n  0402" });
            vm.SkipLines = 1;
            vm.InvertX = -1;
            vm.NBoardsX = 2;

            vm.LoadFile(mnt);

            vm.SkipLines = 0;
            Assert.Equal(2, vm.Components.Length);
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal(new[] { "R1", "C2" }, vm.Components[i].Select(c => c.Name));
                Assert.All(vm.Components[i], c => Assert.Equal(i, c.Board));
                Component r1 = vm.Components[i][0];
                // InvertX of -1 turns 10.5 into -10.5, and fields the placement file lacks read
                // None.
                Assert.Equal(new object[] { -10.5, -2.0, 90.0, "10k", "0603", "None", "None" },
                    new object[] { r1.XCoord, r1.YCoord, r1.Rotation, r1.Value, r1.Package, r1.WrongNote, r1.ImageUri });
            }

            // InvertX and NBoardsX still hold from above while SkipLines is back at 0, so the
            // single line is read as a part.
            FileSettings(";", "V,P,N,X,Y,R");
            string csv = Path.Combine(dir, "top.csv");
            File.WriteAllLines(csv, new[] { "10k;0603;R1;10.5;-2;90" });

            vm.LoadFile(csv);

            Assert.Equal(new[] { 0, 1 }, vm.Components.Select(b => Assert.Single(b).Board));
            Component r1Csv = vm.Components[0][0];
            Assert.Equal(new object[] { "R1", -10.5, -2.0, 90.0, "10k", "0603" },
                new object[] { r1Csv.Name, r1Csv.XCoord, r1Csv.YCoord, r1Csv.Rotation, r1Csv.Value, r1Csv.Package });
        }

        [Fact]
        public void FileMatchListsMovedTurnedAddedAndRemovedPartsAndTheFiducial()
        {
            FileSettings(" ", "N,X,Y,R,V,P");
            string oldFile = Path.Combine(dir, "old.mnt"), newFile = Path.Combine(dir, "new.mnt");
            File.WriteAllLines(oldFile, new[] { "Name X Y Rot Value Package", "FID 0 0 0 - -", "R1 1 2 0 10k 0603", "R2 3 4 0 10k 0603", "C3 5 6 0 1u 0805", "U4 7 8 0 MCU QFP" });
            File.WriteAllLines(newFile, new[] { "FID 0 0 0 - -", "R1 1 2 0 10k 0603", "R2 3 4.5 0 10k 0603", "C3 5 6 90 1u 0805", "D5 9 9 0 LED 0603" });
            var matcher = new FileMatcher();
            matcher.setFiducialComponent("FID");
            matcher.loadOldFile(oldFile);
            matcher.loadNewFile(newFile);

            var result = matcher.Compare();

            // The fiducial comes first with no status, then changed, added and removed parts; R1
            // is unchanged and is not listed, R2 moved in Y and C3 turned by 90.
            Assert.Equal(new[] { ("FID", null), ("R2", "MOD"), ("C3", "MOD"), ("D5", "ADD"), ("U4", "REM") },
                result.Select(c => (c.Name, c.CompareStatus)));
            // A changed part carries the new file's values: R2's Y of 4.5, not 4.
            Assert.Equal(4.5, result[1].YCoord);

            // Compared with itself, the new file leaves only the fiducial, and a missing file
            // throws FileNotFoundException on load.
            matcher.loadOldFile(newFile);
            Assert.Equal(new[] { "FID" }, matcher.Compare().Select(c => c.Name));
            Assert.Throws<FileNotFoundException>(() => matcher.loadNewFile(Path.Combine(dir, "missing.mnt")));
        }

        [Fact]
        public void CsvExportEndsEachBoardWithOperatorAndBatchAndReportDoesNot()
        {
            LoadBoards(new[] { Part("R1", 1, 2, 0) }, new[] { Part("R1", 1, 2, 1) });

            // The names have no extension, and the files are written as export.csv and report.csv.
            vm.SaveFileCsv(Path.Combine(dir, "export"), "Ann", "B7");
            vm.SaveFileCsv(Path.Combine(dir, "report"));

            string[] export = File.ReadAllLines(Path.Combine(dir, "export.csv"));
            // The header appears once, then each board's row followed, in the export only, by the
            // operator and batch line: 1 + 2 × 2 = 5 lines, while the report's 3 lines hold no
            // operator line.
            Assert.Equal(5, export.Length);
            Assert.StartsWith("Name|X Axis|", export[0]);
            Assert.Equal("Operator|Ann|Batch|B7", export[2]);
            Assert.Equal("Operator|Ann|Batch|B7", export[4]);
            Assert.Equal("R1|1|2|90|10k|0603|None|False|False|1|0.5|1.25", export[3]);
            string[] report = File.ReadAllLines(Path.Combine(dir, "report.csv"));
            Assert.Equal(3, report.Length);
            Assert.DoesNotContain(report, l => l.StartsWith("Operator"));
        }

        [Fact]
        public void ErrorsFileKeepsOnlyWrongParts()
        {
            LoadBoards(new[] { Part("R1", 1, 2, 0), Part("R2", 3, 4, 0, wrong: true) }, new[] { Part("R3", 5, 6, 1, wrong: true) });

            vm.SaveFileErrors(Path.Combine(dir, "errors"));

            string[] lines = File.ReadAllLines(Path.Combine(dir, "errors.txt"));
            // Only wrong parts are written, from all boards in board order, each as 14 fields
            // separated by |.
            Assert.Equal(new[] { "R2", "R3" }, lines.Select(l => l.Split('|')[0]));
            Assert.All(lines, l => Assert.Equal(14, l.Split('|').Length));
        }

        [Fact]
        public void RotationsTurnEachBoardAndMoveItsFiducial()
        {
            Component fid = Part("FID", 3, 5, 1);
            fid.IsFidRef = true;
            LoadBoards(new[] { Part("R1", 3, 5, 0) }, new[] { fid }, new[] { Part("R1", 3, 5, 2) }, new[] { Part("R1", 3, 5, 3) });
            ViewModelSerial.ViewModelSerialInstance.FiducialsX = new List<double> { 0, 0 };
            ViewModelSerial.ViewModelSerialInstance.FiducialsY = new List<double> { 0, 0 };

            vm.ApplyRotations(new List<double> { 90, 180, 270, 45 });

            // Each turn maps (3, 5): 90 gives (5, -3), 180 gives (-3, -5), 270 gives (-5, 3), and
            // 45 leaves it as it was.
            Assert.Equal(new[] { (5.0, -3.0), (-3.0, -5.0), (-5.0, 3.0), (3.0, 5.0) },
                vm.Components.Select(b => (b[0].XCoord, b[0].YCoord)));
            // The fiducial part on board 1, turned by 180, also moves that board's entry in the
            // serial fiducial lists to (-3, -5).
            Assert.Equal(-3, ViewModelSerial.ViewModelSerialInstance.FiducialsX[1]);
            Assert.Equal(-5, ViewModelSerial.ViewModelSerialInstance.FiducialsY[1]);
            Assert.True(vm.getAreBoardRotated());
        }

        [Fact]
        public void ReferenceReportFindsThePartOfTheSameNameOrNull()
        {
            LoadBoards(new[] { Part("R1", 1, 2, 0, image: @"C:\ref\r1.png"), Part("C2", 3, 4, 0) });
            string file = Path.Combine(dir, "reference.txt");
            vm.SaveFile(file);
            Report reference = new Report(file);

            // The lookup goes by name alone, whatever the coordinates or the board, and keeps the
            // saved image path; an unknown name gives null.
            Assert.Equal(@"C:\ref\r1.png", reference.getReferenceComponent(Part("R1", 9, 9, 3)).ImageUri);
            Assert.Null(reference.getReferenceComponent(Part("U5", 1, 2, 0)));
        }
    }
}

/*
 * Checks that parts loaded onto boards save into a .vspj zip and that exporting errors keeps only
 * the parts flagged wrong. Each test loads parts through the base class and calls SaveProject or
 * ExportErrors on a project from NewProject. It then inspects the zip's entry names, the unpacked
 * folder named after the file inside dir, and the image paths left on the view model. Event
 * handlers fill errors and completed, so those fields count every save of every project made in
 * one test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Visio.Tests
{
    /// <summary>
    /// Saving .vspj projects and exporting their errors through AutoUpdateProject.
    /// </summary>
    public class ProjectTests : BoardsTest
    {
        /// <summary>
        /// Gathers the messages of every OnSaveError raised; each test expects it to stay empty.
        /// </summary>
        readonly List<string> errors = new List<string>();
        int completed;

        /// <summary>
        /// Handlers are attached before the project is returned, so every save reports into
        /// completed and errors; progress updates get an empty handler.
        /// </summary>
        AutoUpdateProject NewProject()
        {
            var project = new AutoUpdateProject();
            project.OnProgressUpdate += (s, p) => { };
            project.OnSaveCompleted += (s, e) => completed++;
            project.OnSaveError += (s, e) => errors.AddRange(e.Messages);
            return project;
        }

        /// <summary>
        /// Writes the name itself as the file's content in dir/shots, so each part gets a real
        /// image file that a save can copy into its pictures folder.
        /// </summary>
        string Picture(string name)
        {
            string shots = Directory.CreateDirectory(Path.Combine(dir, "shots")).FullName;
            string path = Path.Combine(shots, name);
            File.WriteAllText(path, name);
            return path;
        }

        /// <summary>
        /// Backslashes become "/" and names ending in "/" (folders) are dropped, then the rest are
        /// sorted. This lets assertions compare against a fixed ordered array whatever separator
        /// the archive stored.
        /// </summary>
        static string[] Entries(string zip)
        {
            using (var archive = ZipFile.OpenRead(zip))
                return archive.Entries.Select(e => e.FullName.Replace('\\', '/')).Where(n => !n.EndsWith("/")).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void SavedProjectHoldsPartsFileInfoAndPictures()
        {
            LoadBoards(new[] { Part("R1", 1, 2, 0, image: Picture("r1.png")), Part("C2", 3, 4, 0) });
            string vspj = Path.Combine(dir, "job.vspj");

            NewProject().SaveProject(vspj, "", "Ann", "B7");

            Assert.Empty(errors);
            Assert.Equal(1, completed);
            // Only R1 has a picture, so pictures holds just r1.png; C2 adds only its row to
            // job.txt.
            Assert.Equal(new[] { "info/projectinfo.json", "job.txt", "pictures/r1.png" }, Entries(vspj));
            JObject info = JObject.Parse(File.ReadAllText(Path.Combine(dir, "job", "info", "projectinfo.json")));
            Assert.Equal("Ann", (string)info["Operatore"]);
            Assert.Equal(0, (double)info["ZeroesX"][0]);
            // After saving, the part's image path points into the unpacked job folder rather than
            // the shots folder it was loaded from.
            Assert.Equal(Path.Combine(dir, "job", "pictures", "r1.png"), vm.Components[0][0].ImageUri);
            Assert.False(vm.IsSaving);
        }

        [Fact]
        public void ExportedErrorsHoldOnlyWrongPartsAndTheirPictures()
        {
            LoadBoards(new[] { Part("R1", 1, 2, 0, image: Picture("r1.png")), Part("R2", 3, 4, 0, wrong: true, image: Picture("r2.png")) });
            string vspj = Path.Combine(dir, "errors.vspj");

            NewProject().ExportErrors(vspj, "", "Ann", "B7");

            Assert.Empty(errors);
            Assert.Equal(new[] { "errors.txt", "info/projectinfo.json", "pictures/r2.png" }, Entries(vspj));
            // Single() fails unless errors.txt has exactly one line; its first |-separated field
            // is the part name, so R1 was left out.
            Assert.Equal("R2", File.ReadAllLines(Path.Combine(dir, "errors", "errors.txt")).Single().Split('|')[0]);
            // R1 is not exported, yet its image file must still exist afterwards.
            Assert.True(File.Exists(vm.Components[0][0].ImageUri));
        }

        [Fact]
        public void SavingAgainToTheSamePathReplacesTheProjectAndKeepsItsPictures()
        {
            LoadBoards(new[] { Part("R1", 1, 2, 0, image: Picture("r1.png")), Part("C2", 3, 4, 0) });
            string vspj = Path.Combine(dir, "job.vspj");
            AutoUpdateProject project = NewProject();
            project.SaveProject(vspj, "", "Ann", "B7");
            // The value is changed between the two saves so the second file can be told apart from
            // the first.
            vm.Components[0][1].Value = "22k";

            project.SaveProject(vspj, "", "Ann", "B7");

            Assert.Empty(errors);
            Assert.Equal(2, completed);
            Assert.Equal(new[] { "info/projectinfo.json", "job.txt", "pictures/r1.png" }, Entries(vspj));
            Assert.Equal("22k", File.ReadAllLines(Path.Combine(dir, "job", "job.txt"))[1].Split('|')[4]);
            Assert.True(File.Exists(vm.Components[0][0].ImageUri));
        }
    }
}

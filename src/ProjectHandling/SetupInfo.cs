/*
 * Holds the program's setup preferences as static fields shared across the process and persists
 * them as JSON through Newtonsoft. JsonSetupInfo is a snapshot whose constructor copies every
 * static field. Save serializes a fresh snapshot, and LoadPrefs copies a deserialized one back
 * field by field. Save writes to the application-data config file or to a given path, but
 * LoadPrefs reads only the application-data file. Adding a setting needs a field, a property, and
 * one line each in the constructor and in LoadPrefs.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using SetupType = Visio.ProjectHandling.CadOriginPosition;

namespace Visio.ProjectHandling
{
    /// <summary>
    /// Newtonsoft serializes instance properties, so this class gives the static settings an
    /// instance shape with the same names.
    /// </summary>
    internal class JsonSetupInfo
    {
        public bool CreateFAIFromImage { get; set; }
        public int BoardWidth { get; set; }
        public int BoardHeight { get; set; }
        public string ImageFilename { get; set; }
        public string FAIFiducialName { get; set; }
        public CadOriginPosition BoardOriginPosition { get; set; }
        public FileFilter OpenFileFilter { get; set; }
        public string Separator { get; set; }
        public string Order { get; set; }
        public int SkipLines { get; set; }
        public bool InvertX { get; set; }
        public bool InvertY { get; set; }
        public MeasurementUnits BoardMeasurementUnits { get; set; }
        public int BoardNumberX { get; set; }
        public int BoardNumberY { get; set; }

        /// <summary>
        /// During deserialization Newtonsoft runs this constructor first and then sets only the
        /// properties present in the JSON. A key missing from an older file therefore keeps the
        /// current static value instead of a type default.
        /// </summary>
        public JsonSetupInfo()
        {
            CreateFAIFromImage = SetupInfo.CreateFAIFromImage;
            BoardWidth = SetupInfo.BoardWidth;
            BoardHeight = SetupInfo.BoardHeight;
            ImageFilename = SetupInfo.ImageFilename;
            FAIFiducialName = SetupInfo.FAIFiducialName;
            BoardOriginPosition = SetupInfo.BoardOriginPosition;
            OpenFileFilter = SetupInfo.OpenFileFilter;
            Separator = SetupInfo.Separator;
            Order = SetupInfo.Order;
            SkipLines = SetupInfo.SkipLines;
            InvertX = SetupInfo.InvertX;
            InvertY = SetupInfo.InvertY;
            BoardMeasurementUnits = SetupInfo.BoardMeasurementUnits;
            BoardNumberX = SetupInfo.BoardNumberX;
            BoardNumberY = SetupInfo.BoardNumberY;
        }
    }

    /// <summary>
    /// The field initializers are the first-run defaults, and they stay in effect until LoadPrefs
    /// finds a saved file.
    /// </summary>
    internal static class SetupInfo
    {
        public static bool CreateFAIFromImage = false;
        public static int BoardWidth = 0;
        public static int BoardHeight = 0;
        public static string ImageFilename = string.Empty;
        public static string FAIFiducialName = string.Empty;
        public static SetupType BoardOriginPosition = SetupType.BottomLeft;
        public static FileFilter OpenFileFilter = FileFilter.All;
        public static string Separator = " ";
        /// <summary>
        /// The letters sit at even positions with one-character separators, which matches how
        /// ComponentMap halves each letter's index to get a column.
        /// </summary>
        public static string Order = "N,X,Y,R,V,P";
        public static int SkipLines = 0;
        public static bool InvertX = false;
        public static bool InvertY = false;
        public static MeasurementUnits BoardMeasurementUnits = MeasurementUnits.Millimeters;
        public static int BoardNumberX = 1;
        public static int BoardNumberY = 1;

        /// <summary>
        /// The default argument doubles as a marker: only that exact string selects
        /// SMDVISIO\conf\setup_config.json under the roaming application-data folder, and any other
        /// value is used as a file path. Returns false on any exception and true after a successful
        /// write.
        /// </summary>
        public static bool Save(string path = "SMDVISIO\\conf")
        {
            try
            {
                if (path == "SMDVISIO\\conf")
                {
                    string AppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    // CreateDirectory also creates the SMDVISIO parent, so the first save on a
                    // fresh profile has a folder to write into.
                    if (!Directory.Exists(Path.Combine(AppDataFolder, @"SMDVISIO\conf")))
                    {
                        Directory.CreateDirectory(Path.Combine(AppDataFolder, @"SMDVISIO\conf"));
                    }

                    string json_file_location = Path.Combine(AppDataFolder, @"SMDVISIO\conf\setup_config.json");

                    JsonSetupInfo json_info = new JsonSetupInfo();
                    string json = JsonConvert.SerializeObject(json_info);
                    File.WriteAllText(json_file_location, json);
                }
                else
                {
                    JsonSetupInfo json_info = new JsonSetupInfo();
                    string json = JsonConvert.SerializeObject(json_info);
                    // For a custom path no directory is created, so a missing parent folder makes
                    // the write throw and Save return false. An existing file is overwritten.
                    File.WriteAllText(path, json);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unlike Save, nothing here catches exceptions, so a read or JSON error reaches the
        /// caller. When no file exists, the static fields keep their current values.
        /// </summary>
        public static void LoadPrefs()
        {
            string AppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            if (!Directory.Exists(Path.Combine(AppDataFolder, @"SMDVISIO\conf")))
            {
                Directory.CreateDirectory(Path.Combine(AppDataFolder, @"SMDVISIO\conf"));
            }

            string json_file_location = Path.Combine(AppDataFolder, @"SMDVISIO\conf\setup_config.json");

            if (File.Exists(json_file_location))
            {
                string json = File.ReadAllText(json_file_location);
                JsonSetupInfo json_info = JsonConvert.DeserializeObject<JsonSetupInfo>(json);

                CreateFAIFromImage = json_info.CreateFAIFromImage;
                BoardWidth = json_info.BoardWidth;
                BoardHeight = json_info.BoardHeight;
                ImageFilename = json_info.ImageFilename;
                FAIFiducialName = json_info.FAIFiducialName;
                // Newtonsoft writes enums as numbers by default, so reordering the members of
                // CadOriginPosition, FileFilter or MeasurementUnits changes what saved files mean.
                BoardOriginPosition = json_info.BoardOriginPosition;
                OpenFileFilter = json_info.OpenFileFilter;
                Separator = json_info.Separator;
                Order = json_info.Order;
                SkipLines = json_info.SkipLines;
                InvertX = json_info.InvertX;
                InvertY = json_info.InvertY;
                BoardMeasurementUnits = json_info.BoardMeasurementUnits;
                BoardNumberX = json_info.BoardNumberX;
                BoardNumberY = json_info.BoardNumberY;

            }
        }
    }
}

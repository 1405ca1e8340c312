/*
 * Component holds one board part's placement data and inspection results, and every property
 * setter raises a change notification so a bound grid refreshes. Instances come from three
 * constructors: a field-for-field copy, a split placement-file line whose columns are located
 * through the header order in Prefs, and a 14-field queue in project-file order. Equality and
 * hashing use only the name and the board, so two parts with the same name on the same board count
 * as one part in comparisons, lookups and hashed collections.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Media.Imaging;

namespace Visio
{
    /// <summary>
    /// One placed part of a board, as the grid shows it, with its picture and error mark.
    /// </summary>
    public class Component : BaseINPC
    {
        private string name;
        private double xCoord;
        private double yCoord;
        private double rotation;
        private string value;
        private string package;
        private string wrongNote;
        private bool isWrong;
        private bool isFidRef;
        private string imageUri;
        private int board;
        private string compareStatus;
        private double grayscaleSimilarityScore;
        private double hueSimilarityScore;
        // Typed object so that the class loads where WPF is missing (the tests run under Mono).
        private object componentPicture;

        public string Name { get => name; set { name = value; NotifyPropertyChanged("Name"); } }
        public double XCoord { get => xCoord; set { xCoord = value; NotifyPropertyChanged("XCoord"); } }
        public double YCoord { get => yCoord; set { yCoord = value; NotifyPropertyChanged("YCoord"); } }
        public double Rotation { get => rotation; set { rotation = value; NotifyPropertyChanged("Rotation"); } }
        public string Value { get => value; set { this.value = value; NotifyPropertyChanged("Value"); } }
        public string Package { get => package; set { package = value; NotifyPropertyChanged("Package"); } }
        public string WrongNote { get => wrongNote; set { wrongNote = value; NotifyPropertyChanged("WrongNote"); } }
        public bool IsWrong { get => isWrong; set { isWrong = value; NotifyPropertyChanged("IsWrong"); } }
        public bool IsFidRef { get => isFidRef; set { isFidRef = value; NotifyPropertyChanged("IsFidRef"); } }
        public string ImageUri { get => imageUri; set { imageUri = value; NotifyPropertyChanged("ImageUri"); } }
        public int Board { get => board; set { board = value; NotifyPropertyChanged("Board"); } }
        public string CompareStatus { get => compareStatus; set { compareStatus = value; NotifyPropertyChanged("CompareStatus"); } }
        public double GrayscaleSimilarityScore { get => grayscaleSimilarityScore; set { grayscaleSimilarityScore = value; NotifyPropertyChanged("GrayscaleSimilarityScore"); } }
        public double HueSimilarityScore { get => hueSimilarityScore; set { hueSimilarityScore = value; NotifyPropertyChanged("HueSimilarityScore"); } }
        /// <summary>
        /// The getter casts the stored object back to BitmapImage, so an empty picture comes back
        /// as null.
        /// </summary>
        public BitmapImage ComponentPicture { get => (BitmapImage)componentPicture; set { componentPicture = value; NotifyPropertyChanged("ComponentPicture"); } }

        public Component() { }

        public Component(Component c)
        {
            // Backing fields are assigned directly, so the copy raises no change notifications,
            // and the picture reference is shared with the source rather than cloned.
            name = c.name; xCoord = c.xCoord; yCoord = c.yCoord; rotation = c.rotation; value = c.value; package = c.package;
            wrongNote = c.wrongNote; isWrong = c.isWrong; isFidRef = c.isFidRef; imageUri = c.imageUri; board = c.board;
            compareStatus = c.compareStatus; grayscaleSimilarityScore = c.grayscaleSimilarityScore;
            hueSimilarityScore = c.hueSimilarityScore; componentPicture = c.componentPicture;
        }

        /// <summary>
        /// One line of a placement file, already split. Columns follow the header order the way
        /// ComponentMap reads it (letter position / 2); numbers are read in the invariant culture.
        /// </summary>
        public Component(string[] fields, int board)
        {
            // Each letter's position is halved to get its column, which assumes one separator
            // character between letters: with the order "N,X,Y,R,V,P", 'Y' sits at index 4, so it
            // reads fields[2]. A letter missing from the order gives -1 / 2 = 0, so column 0 is
            // read.
            string order = Prefs.PrefsInstance.HeaderOrder;
            Name = fields[order.IndexOf('N') / 2];
            // The invariant culture makes "12.5" parse as 12.5 whatever the machine's locale is;
            // text that is not a number throws FormatException.
            XCoord = double.Parse(fields[order.IndexOf('X') / 2], CultureInfo.InvariantCulture);
            YCoord = double.Parse(fields[order.IndexOf('Y') / 2], CultureInfo.InvariantCulture);
            Rotation = double.Parse(fields[order.IndexOf('R') / 2], CultureInfo.InvariantCulture);
            Value = fields[order.IndexOf('V') / 2];
            Package = fields[order.IndexOf('P') / 2];
            // WrongNote and ImageUri start as the text "None" rather than null. IsWrong and
            // IsFidRef stay false, both scores stay 0 and CompareStatus stays null.
            WrongNote = "None";
            ImageUri = "None";
            Board = board;
        }

        /// <summary>
        /// One line of the 14-field project format, in the order ViewModelFile.SaveFile writes it.
        /// </summary>
        public Component(Queue<string> fields)
        {
            // The fields are dequeued in a fixed order. A queue with fewer than 14 entries throws
            // InvalidOperationException, and any extra entries are left unread. These numbers are
            // parsed in the current culture, unlike in the placement-file constructor.
            Name = fields.Dequeue();
            XCoord = double.Parse(fields.Dequeue());
            YCoord = double.Parse(fields.Dequeue());
            Rotation = double.Parse(fields.Dequeue());
            Value = fields.Dequeue();
            Package = fields.Dequeue();
            WrongNote = fields.Dequeue();
            IsWrong = bool.Parse(fields.Dequeue());
            IsFidRef = bool.Parse(fields.Dequeue());
            ImageUri = fields.Dequeue();
            Board = int.Parse(fields.Dequeue());
            CompareStatus = fields.Dequeue();
            GrayscaleSimilarityScore = double.Parse(fields.Dequeue());
            HueSimilarityScore = double.Parse(fields.Dequeue());
        }

        /// <summary>
        /// The same part: same name on the same board.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Coordinates, value, package and scores are not compared, so a moved or re-valued
            // part still equals its earlier copy.
            return obj is Component c && c.Name == Name && c.Board == Board;
        }

        public override int GetHashCode()
        {
            // A null name hashes as the empty string, which keeps two nameless parts on the same
            // board equal and giving the same hash.
            return (Name ?? "").GetHashCode() ^ Board;
        }

        /// <summary>
        /// The name followed by the current time, usable as a file name.
        /// </summary>
        public string ToTimestampedString()
        {
            // Characters that are invalid in file names become separators, so "R1/2" turns into
            // "R1_2", and the local time is then appended as _yyyyMMdd_HHmmss.
            return string.Join("_", (Name ?? "").Split(Path.GetInvalidFileNameChars())) + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
        }
    }
}

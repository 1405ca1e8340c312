/*
 * Renders a PDF to a PNG by running pdftoppm as a hidden child process, waiting for it to finish,
 * and returning the path where the image is expected.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Visio
{
    class PdfToImageConverter
    {
        string pdfFileName;
        /// <summary>
        /// Folder under the roaming application data folder; it is created on the first conversion
        /// if it does not exist.
        /// </summary>
        string boardImagesDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\SMDVISIO\\BOARD_PICTURES\\";

        public PdfToImageConverter(string fileName)
        {
            this.pdfFileName = fileName;
        }

        public string Convert()
        {
            Process process = new Process();

            setupDirectory();


            // The converter is located in the executable's folder, whatever the current directory.
            string path = AppDomain.CurrentDomain.BaseDirectory + "poppler-0.68.0\\bin\\";

            process.StartInfo.WorkingDirectory = path;
            process.StartInfo.FileName = "pdftoppm.exe";
            // At 300 dpi, -singlefile writes only the first page and adds no page-number suffix,
            // so the output is the prefix plus ".png".
            process.StartInfo.Arguments = "-r \"300\" -png -singlefile \"" + this.pdfFileName
                + "\" \"" + boardImagesDirectory + Path.GetFileNameWithoutExtension(pdfFileName) + "\"";

            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

            process.Start();
            process.WaitForExit();
            process.Close();

            // Built the same way as the output prefix, e.g. "C:\b\board.pdf" gives
            // "...\BOARD_PICTURES\board.png".
            return boardImagesDirectory + Path.GetFileNameWithoutExtension(pdfFileName) + ".png";

        }

        private void setupDirectory()
        {
            if (!Directory.Exists(boardImagesDirectory))
            {
                var di = Directory.CreateDirectory(boardImagesDirectory);
                // The hidden attribute is only set when the folder is created here.
                di.Attributes = FileAttributes.Directory | FileAttributes.Hidden;
            }
        }
    }
}

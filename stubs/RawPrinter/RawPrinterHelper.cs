// Stand-in for sending a file's bytes unchanged to a Windows printer (raw spooling); no printer is
// present here.
using System;
using System.IO;

namespace RawPrinter
{
    /// <summary>
    /// The printers are the folder named by the environment setting RAW_PRINTER_FOLDER: a job sent to
    /// printer P is appended to the file P.prn there (characters a file name can't hold become '_'). With no folder set, no printer is found.
    /// </summary>
    public static class RawPrinterHelper
    {
        public static void SendFileToPrinter(string printerName, string fileName)
        {
            string folder = Environment.GetEnvironmentVariable("RAW_PRINTER_FOLDER");
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                throw new IOException("Printer \"" + printerName + "\" not found.");
            foreach (char c in Path.GetInvalidFileNameChars())
                printerName = printerName.Replace(c, '_');
            byte[] data = File.ReadAllBytes(fileName);
            using (FileStream printer = new FileStream(Path.Combine(folder, printerName + ".prn"), FileMode.Append, FileAccess.Write))
                printer.Write(data, 0, data.Length);
        }
    }
}

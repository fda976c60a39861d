// Stand-in for the Bullzip printer driver's settings API (Bullzip.PdfWriter): the settings a print
// job should use, written to a key=value file the printer reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Bullzip.PdfWriter
{
    public enum PdfSettingsFileType
    {
        /// <summary>The printer's settings, kept until changed.</summary>
        Settings,
        /// <summary>Settings for the next print job only.</summary>
        RunOnce
    }

    public class PdfSettings
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string PrinterName { get; set; }

        public void SetValue(string name, string value) => values[name] = value;

        /// <summary>The file a settings kind is written to: the user's application data folder,
        /// "PDF Writer", the printer's name, then settings.ini or runonce.ini.</summary>
        public string GetSettingsFilePath(PdfSettingsFileType fileType) =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PDF Writer",
                PrinterName ?? string.Empty, fileType == PdfSettingsFileType.RunOnce ? "runonce.ini" : "settings.ini");

        public void WriteSettings(PdfSettingsFileType fileType)
        {
            var path = GetSettingsFilePath(fileType);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, new[] { "[PDF Printer]" }.Concat(values.Select(v => v.Key + "=" + v.Value)));
        }
    }
}

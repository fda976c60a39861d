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
        Settings
    }

    public class PdfSettings
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string PrinterName { get; set; }

        public void SetValue(string name, string value) => values[name] = value;

        /// <summary>Writes the settings to the user's application data folder, "PDF Writer", the printer's
        /// name, settings.ini.</summary>
        public void WriteSettings(PdfSettingsFileType fileType)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PDF Writer",
                PrinterName ?? string.Empty, "settings.ini");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, new[] { "[PDF Printer]" }.Concat(values.Select(v => v.Key + "=" + v.Value)));
        }
    }
}

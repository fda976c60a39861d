/*
 * Finds a stamp JSON file by name in a folder and loads it as a list of wrapped elements.
 * GetFilePath returns an empty string when no file matches.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jaldeza.Goo;
using VelviNix;

namespace Jaldeza
{
    public static class StampElementsUtility
    {
        public static string GetFilePath(string stampsLocation, string stampJsonFileName)
        {
            // Only files directly in the folder are searched, and the name comparison is exact and
            // case-sensitive.
            var allFilePaths = Directory.GetFiles(stampsLocation);
            var filePath = string.Empty;
            foreach (var path in allFilePaths)
            {
                var name = Path.GetFileName(path);
                if (name == stampJsonFileName)
                {
                    filePath = path;
                    break;
                }
            }

            return filePath;
        }

        public static List<GH_Element> DeserealizeStampElementsJson(string filePath)
        {
            // Passing the empty string GetFilePath returns on no match makes File.ReadAllText
            // throw.
            var deserializeList = DeserializeJson<Element>.GetList(File.ReadAllText(filePath));
            return deserializeList.Select(el => new GH_Element(el)).ToList();
        }
    }
}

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
            var allTextFileNames = Directory.GetFiles(stampsLocation);
            var filePath = string.Empty;
            foreach (var fileName in allTextFileNames)
            {
                var name = Path.GetFileName(fileName);
                if (name == stampJsonFileName)
                {
                    filePath = fileName;
                    break;
                }
            }

            return filePath;
        }

        public static List<GH_Element> DeserealizeStampElementsJson(string filePath)
        {
            var deserializeList = DeserializeJson<Element>.GetList(File.ReadAllText(filePath));
            var elements = deserializeList.Select(el => new GH_Element(el)).ToList();
            return elements;
        }
    }
}

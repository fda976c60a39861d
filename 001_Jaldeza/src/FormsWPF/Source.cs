/*
 * Maps an icon value to the absolute path of a PNG under the plugin assembly's folder. The
 * assembly directory is found once through Grasshopper's component server, by the id from
 * JaldezaInfo.
 */
using System;
using System.IO;

namespace Jaldeza.FormsWPF
{
    public class Source
    {
        public enum Icon
        {
            Close,
            Head_Happy,
            Head_Sad,
            Head_Love,
            Head
        }

        private static string GetAssemblyPath()
        {
            return Path.GetDirectoryName
                        (Grasshopper.Instances.ComponentServer.FindAssembly(new JaldezaInfo().Id).Location);
        }

        /// <summary>
        /// The static initializer runs once, before Source is first used; if the lookup fails, the
        /// type cannot be initialised.
        /// </summary>
        private static string assemblyPath = GetAssemblyPath();

        public Source(Icon icon)
        {
            try
            {
               // The G format gives the member name, so Icon.Head_Sad becomes <assembly
               // folder>\FormsWPF\Image\Head_Sad.png.
               Value = Path.Combine(assemblyPath, $@"FormsWPF\Image\{icon:G}.png");
            }
            catch (Exception)
            {
                throw new Exception($"Недопустимый формат: '{assemblyPath}'");
            }
        }

        public string Value { get; }
    }
}

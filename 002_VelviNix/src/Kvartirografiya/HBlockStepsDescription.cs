using System.Collections.Generic;
using System.Linq;
using YamlDotNet.Serialization;

namespace VelviNix.Kvartirografiya
{
    /// <summary>
    /// Class represents structure of apartment steps for different hblocks in yaml format
    /// </summary>
    public class HBlockStepsDescription
    {
        /// <summary>
        /// Name of collection from which hblock has been obtained
        /// </summary>
        public string Collection { get; set; }

        /// <summary>
        /// HBlock type
        /// </summary>
        public HBlockType HblockType { get; set; }

        /// <summary>
        /// HBlock size
        /// </summary>
        public string HblockSize { get; set; }

        /// <summary>
        /// Left steps for different rows
        /// </summary>
        public List<List<ushort>> LeftSteps { get; set; }

        /// <summary>
        /// Right steps for different rows
        /// </summary>
        public List<List<ushort>> RightSteps { get; set; }

        /// <summary>
        /// Top steps for different rows
        /// </summary>
        public List<List<ushort>> TopSteps { get; set; }

        /// <summary>
        /// Bottom steps for different rows
        /// </summary>
        public List<List<ushort>> BottomSteps { get; set; }

        /// <summary>
        /// Horizontal middle steps for different rows
        /// </summary>
        public List<List<ushort>> HorizontalMiddle { get; set; }

        /// <summary>
        /// Vertical middle steps for different rows
        /// </summary>
        public List<List<ushort>> VerticalMiddle { get; set; }

        /// <summary>
        /// Vertical length for different rows
        /// </summary>
        public List<ushort> VerticalLength { get; set; }

        /// <summary>
        /// Horizontal length for different rows
        /// </summary>
        public List<ushort> HorizontalLength { get; set; }

        /// <summary>
        /// Parses yaml string into HBlockStepsDescription instance
        /// </summary>
        /// <param name="ymlContents"></param>
        /// <returns></returns>
        public static HBlockStepsDescription ParseHBlockSteps(string ymlContents)
        {
            // Uses YamlDotNet's default naming, so yaml keys must match the property names this
            // convention expects.
            var deserializer = new Deserializer();
            return deserializer.Deserialize<HBlockStepsDescription>(ymlContents);
        }

        /// <summary>
        /// Serializes HBlockStepsDescription instance into yaml string
        /// </summary>
        /// <param name="description"></param>
        /// <returns></returns>
        public static string HBlockStepsToYaml(HBlockStepsDescription description)
        {
            // Writes with the default serializer settings, so the output can be read back by
            // ParseHBlockSteps.
            var serializer = new Serializer();
            return serializer.Serialize(description);
        }
    }
}

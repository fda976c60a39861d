namespace DbConnector.Elements
{
    /// <summary>
    /// Класс описывает параметры семейства.
    /// </summary>
    public class FamilyInstanceParams
    {
        /// <summary>
        /// Имя типа.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Ширина типа.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Высота типа.
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Параметры семейства.
        /// </summary>
        /// <param name="name">Имя типа.</param>
        /// <param name="width">Ширина типа.</param>
        /// <param name="height">Высота типа.</param>
        public FamilyInstanceParams(string name, int width, int height)
        {
            // Width and height are integers here, but the database stores them as REAL and
            // FamilyInstance reads them back as double. Together with the name they form the
            // unique KEY.
            Name = name;
            Width = width;
            Height = height;
        }
    }
}

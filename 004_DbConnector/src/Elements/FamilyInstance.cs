using System;

namespace DbConnector.Elements
{
    /// <summary>
    /// Класс описывает семейство.
    /// </summary>
    public class FamilyInstance : IDisposable
    {
        /// <summary>
        /// Идентификатор типа.
        /// </summary>
        public int Id { get; private set; }
        
        /// <summary>
        /// Имя типа.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Ширина типа.
        /// </summary>
        public double Width { get; private set; }

        /// <summary>
        /// Высота типа.
        /// </summary>
        public double Height { get; private set; }

        /// <summary>
        /// Значение указывает на созданный тип или нет.
        /// </summary>
        public bool IsCreated { get; private set; }


        /// <summary>
        /// Internal, so instances come only from database rows read by DataBase.
        /// </summary>
        internal FamilyInstance(int id, string name, double width, double height, bool status)
        {
            Id = id;
            Name = name;
            Width = width;
            Height = height;
            IsCreated = status;
        }

        public void Dispose()
        {
            // The class holds no resources and has no finalizer, so Dispose only marks
            // finalization as skipped.
            GC.SuppressFinalize(this);
        }
    }
}

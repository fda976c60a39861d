using System.ComponentModel.DataAnnotations;

namespace VelviNix.Data.MongoDb
{
    // этот интерфейс обязывает любой элемент обладать Id
    public interface IStoreableElement<T>
    {
        /// <summary>
        /// Marks Id as the key for Entity Framework; Mongo maps a property named Id to _id by
        /// convention.
        /// </summary>
        [Key]
        T Id { get; set; }
    }
}

using DbConnector.Elements;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;

namespace DbConnector
{
    /// <summary>
    /// Класс описывает объект базы данных.
    /// </summary>
    public class DataBase
    {
        /// <summary>
        /// Событие, возникающее при изменении базы данных.
        /// </summary>
        public static event EventHandler DbChanged;

        /// <summary>
        /// Метод вызываемый при изменении базы данных.
        /// </summary>
        /// <param name="sender">Отправитель события.</param>
        /// <param name="e">Аргументы события.</param>
        protected static void OnDbFileChanged(object sender, FileSystemEventArgs e)
        {
            // The watcher covers every *.db file in the folder, so only changes to this database's
            // own file name raise the event.
            if (e.Name == DbPath.Name)
            {
                // Handlers run on the watcher's thread and always get null event arguments; the
                // sender is the watcher. One at a time: some watchers raise events on several threads.
                lock (_raising) DbChanged?.Invoke(sender, null);
            }
        }

        private static readonly object _raising = new object();

        // Время ожидания между попытками подключиться к базе данных.
        private static readonly int _delay = 1000;

        // Количество попыток подключения к базе данных при неудаче.
        private static readonly int _attempts = 10;

        /// <summary>
        /// All members are static, so one database, one connection and one watcher are shared by
        /// every caller in the process.
        /// </summary>
        private static FileSystemWatcher DbWatcher { get; set; }
        private static FileInfo DbPath { get; set; }
        private static SQLiteConnection Sql { get; set; }

        /// <summary>
        /// Коллекция типов во внешней базе данных проекта.
        /// </summary>
        public static List<FamilyInstance> Collection => GetCollection();

        /// <summary>
        /// Инициалиазция подключения к базе данных по указанному пути.
        /// </summary>
        /// <param name="filePath">Путь к базе данных.</param>
        public static void InitializeDataBase(FileInfo filePath)
        {
            // Every later method reads this path, so it must be set before any other member is
            // used.
            DbPath = filePath;

            if (!DbPath.Exists)
            {
                Sql = new SQLiteConnection
                {
                    ConnectionString = $"Data source={DbPath.FullName};Version=3;"
                };

                // Создаем базу данных.
                Sql.Open();
                // STATUS holds bool.ToString() text ("True"/"False"), which GetCollection reads
                // back with bool.Parse. KEY is unique, so the same name and size cannot be stored
                // twice.
                new SQLiteCommand("CREATE TABLE " +
                    "ELEMENTS (" +
                    "ID INTEGER PRIMARY KEY AUTOINCREMENT, " +
                    "KEY TEXT UNIQUE, " +
                    "NAME TEXT, " +
                    "WIDTH REAL, " +
                    "HEIGHT REAL, " +
                    "STATUS TEXT)",
                Sql).ExecuteNonQuery();
                // The connection is left closed; each operation opens and closes it again through
                // Open and Close.
                Sql.Close();
            }
            else
            {
                Sql = new SQLiteConnection
                {
                    ConnectionString = $"Data source={DbPath.FullName};Version=3;"
                };
            }

            // The watcher is replaced on each call, and the handler is attached to the new
            // watcher. Reads are not watched: a handler reading the database would raise the event again.
            DbWatcher?.Dispose();
            DbWatcher = new FileSystemWatcher(DbPath.DirectoryName)
            {
                NotifyFilter = NotifyFilters.Attributes
                 | NotifyFilters.CreationTime
                 | NotifyFilters.FileName
                 | NotifyFilters.LastWrite
                 | NotifyFilters.Security
                 | NotifyFilters.Size,
                Filter = "*.db",
                IncludeSubdirectories = false,
                EnableRaisingEvents = true
            };

            DbWatcher.Changed += OnDbFileChanged;

            // Blocks the caller, checking once a second, until the file exists. There is no time
            // limit, so this never returns if the file never appears.
            while (!File.Exists(DbPath.FullName))
            {
                Thread.Sleep(_delay);
            }
        }

        /// <summary>
        /// Инициалиазция подключения к базе данных по указанному пути.
        /// </summary>
        /// <param name="folder">Директория базы данных.</param>
        public static void InitializeDataBase(DirectoryInfo folder)
        {
            if (!folder.Exists)
            {
                folder.Create();
            }

            // A folder argument always maps to the fixed file name library.db inside it.
            InitializeDataBase(new FileInfo(Path.Combine(folder.FullName, "library.db")));
        }

        /// <summary>
        /// Проверяет наличие в базе данных типов, которые не были созданы.
        /// </summary>
        public static bool HasUncreatedTypes()
        {
            if (!File.Exists(DbPath.FullName))
            {
                throw new FileNotFoundException($"База данных по указанному пути не найдена ('{DbPath.FullName}')");
            }
            else
            {
                // Collection reads the whole table again on each access. It yields null once all
                // retries fail, and that is reported like a missing file.
                return (Collection ?? throw new IOException($"Не удалось прочитать базу данных ('{DbPath.FullName}')")).Where(x => !x.IsCreated).Any();
            }
        }

        /// <summary>
        /// Помечает экземпляр как созданный в активном документе.
        /// </summary>
        /// <param name="instance">Экземпляр.</param>
        public static void MarkAsCreated(FamilyInstance instance)
        {
            if (!File.Exists(DbPath.FullName))
            {
                throw new FileNotFoundException($"База данных по указанному пути не найдена ('{DbPath.FullName}')");
            }
            else
            {
                if (!UpdateStatus(new int[] { instance.Id }, true))
                    throw new IOException($"Не удалось обновить статус в базе данных ('{DbPath.FullName}')");
            }
        }

        /// <summary>
        /// Помечает экземпляр как не созданный в активном документе.
        /// </summary>
        /// <param name="instance">Экземпляр.</param>
        public static void MarkAsNotCreated(FamilyInstance instance)
        {
            if (!File.Exists(DbPath.FullName))
            {
                throw new FileNotFoundException($"База данных по указанному пути не найдена ('{DbPath.FullName}')");
            }
            else
            {
                if (!UpdateStatus(new int[] { instance.Id }, false))
                    throw new IOException($"Не удалось обновить статус в базе данных ('{DbPath.FullName}')");
            }
        }

        /// <summary>
        /// Помечает экземпляры как созданные в активном документе.
        /// </summary>
        /// <param name="instances">Коллекция экземпляров.</param>
        public static void MarkAsCreated(IEnumerable<FamilyInstance> instances)
        {
            if (!File.Exists(DbPath.FullName))
            {
                throw new FileNotFoundException($"База данных по указанному пути не найдена ('{DbPath.FullName}')");
            }
            else
            {
                if (!UpdateStatus(instances.Select(x => x.Id), true))
                    throw new IOException($"Не удалось обновить статус в базе данных ('{DbPath.FullName}')");
            }
        }

        /// <summary>
        /// Помечает экземпляры как не созданные в активном документе.
        /// </summary>
        /// <param name="instances">Коллекция экземпляров.</param>
        public static void MarkAsNotCreated(IEnumerable<FamilyInstance> instances)
        {
            if (!File.Exists(DbPath.FullName))
            {
                throw new FileNotFoundException($"База данных по указанному пути не найдена ('{DbPath.FullName}')");
            }
            else
            {
                if (!UpdateStatus(instances.Select(x => x.Id), false))
                    throw new IOException($"Не удалось обновить статус в базе данных ('{DbPath.FullName}')");
            }
        }

        /// <summary>
        /// Добавляет новые элементы в базу данных.
        /// </summary>
        /// <param name="types">Список, содержащий параметры типов для добавления.</param>
        /// <param name="attempt">Количество попыток подключения.</param>
        public static bool AddElements(List<FamilyInstanceParams> types, int attempt = 0)
        {
            bool isSuccessful = false;

            // Open waits for the shared connection to be closed and retries the open; false means
            // every attempt failed.
            if (Open())
            {
                try
                {
                    using (var command = Sql.CreateCommand())
                    {
                        // All rows in one call are committed together or rolled back together, so
                        // a partly added batch is never kept.
                        using (var transaction = Sql.BeginTransaction())
                        {
                            try
                            {
                                foreach (var instance in types)
                                {
                                    command.CommandText = $@"INSERT INTO ELEMENTS ([KEY], [NAME], [WIDTH], [HEIGHT], [STATUS]) VALUES (@KEY, @NAME, @WIDTH, @HEIGHT, @STATUS)";
                                    command.Parameters.Clear();
                                    // The key is built from name and size, e.g. "Door", 900, 2100
                                    // gives "Door_900x2100". A duplicate key fails the insert and
                                    // rolls back the whole batch.
                                    command.Parameters.Add(new SQLiteParameter("@KEY") { Value = $"{instance.Name}_{instance.Width}x{instance.Height}" });
                                    command.Parameters.Add(new SQLiteParameter("@NAME") { Value = instance.Name });
                                    command.Parameters.Add(new SQLiteParameter("@WIDTH") { Value = instance.Width });
                                    command.Parameters.Add(new SQLiteParameter("@HEIGHT") { Value = instance.Height });
                                    command.Parameters.Add(new SQLiteParameter("@STATUS") { Value = false.ToString() });
                                    command.ExecuteNonQuery();
                                }

                                transaction.Commit();
                                isSuccessful = true;
                            }
                            catch (Exception)
                            {
                                transaction.Rollback();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // Runs on success and failure alike, so the next caller waiting in Open can continue.
            Close();

            // After the first try come up to _attempts more, one second apart, so at most 11 tries.
            // Each try's Open can wait through its own retries as well.
            if (!isSuccessful && attempt < _attempts)
            {
                Thread.Sleep(_delay);
                // The same list is sent again in full, because any failure rolled back the whole
                // batch.
                return AddElements(types, ++attempt);
            }
            else
            {
                return isSuccessful;
            }
        }

        /// <summary>
        /// Обновляет статус типов в базе данных.
        /// </summary>
        /// <param name="ids">Идентификаторы типов для обновления статуса.</param>
        /// <param name="value">Значение статуса.</param>
        /// <param name="attempt">Количество попыток подключения.</param>
        private static bool UpdateStatus(IEnumerable<int> ids, bool value, int attempt = 0)
        {
            bool isSuccessful = false;

            if (Open())
            {
                try
                {
                    using (var command = new SQLiteCommand(Sql))
                    {
                        using (var transaction = Sql.BeginTransaction())
                        {
                            try
                            {
                                foreach (var id in ids)
                                {
                                    command.CommandText = "UPDATE ELEMENTS SET STATUS=@STATUS WHERE ID=@ID";
                                    // Clearing first means each UPDATE binds only the parameters
                                    // for the current id.
                                    command.Parameters.Clear();
                                    command.Parameters.Add(new SQLiteParameter("@STATUS") { Value = value.ToString() });
                                    // Rows are matched on the numeric ID from FamilyInstance, not
                                    // on KEY. An id with no row changes nothing and is not an
                                    // error.
                                    command.Parameters.Add(new SQLiteParameter("@ID") { Value = id });
                                    command.ExecuteNonQuery();
                                }

                                transaction.Commit();
                                isSuccessful = true;
                            }
                            catch (Exception)
                            {
                                transaction.Rollback();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            Close();

            if (!isSuccessful && attempt < _attempts)
            {
                Thread.Sleep(_delay);
                // The id sequence is enumerated again on each retry.
                return UpdateStatus(ids, value, ++attempt);
            }
            else
            {
                return isSuccessful;
            }
        }

        /// <summary>
        /// Закрывает соединение базы данных.
        /// </summary>
        private static void Close()
        {
            Sql.Close();
        }

        /// <summary>
        /// Открывает подключение к базе данных. 
        /// </summary>
        /// <param name="attempt">Количество попыток подключения.</param>
        private static bool Open(int attempt = 0)
        {
            // Waits, with no time limit, while another operation holds the shared connection open.
            // This keeps uses of the connection one at a time.
            while (Sql.State != System.Data.ConnectionState.Closed)
            {
                Thread.Sleep(_delay);
            }

            try
            {
                Sql.Open();
                return true;
            }
            catch (Exception)
            {
                // Like the other retries, this allows 1 + _attempts tries, 1000 ms apart.
                if (attempt < _attempts)
                {
                    Thread.Sleep(_delay);
                    return Open(++attempt);
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Формирует коллекцию на основе базы данных.
        /// </summary>
        /// <param name="attempt">Количество попыток подключения.</param>
        private static List<FamilyInstance> GetCollection(int attempt = 0)
        {
            bool isSuccessful = false;
            List<FamilyInstance> collection = new List<FamilyInstance>();

            if (Open())
            {
                try
                {
                    // SELECT * returns columns in table order, which the ordinals below depend on.
                    using (var sqlreader = new SQLiteCommand($"SELECT * FROM ELEMENTS", Sql).ExecuteReader())
                    {
                        while (sqlreader.Read())
                        {
                            // Ordinals follow the CREATE TABLE layout: 0 ID, 2 NAME, 3 WIDTH, 4
                            // HEIGHT, 5 STATUS. Column 1 (KEY) is skipped. A STATUS value other
                            // than "True" or "False" makes bool.Parse throw, and the whole read
                            // then fails and is retried.
                            collection.Add(new FamilyInstance(sqlreader.GetInt32(0), sqlreader.GetString(2), sqlreader.GetDouble(3), sqlreader.GetDouble(4), bool.Parse(sqlreader.GetString(5))));
                        }
                    }

                    isSuccessful = true;
                }
                catch (Exception)
                {
                }
            }

            Close();

            if (!isSuccessful && attempt < _attempts)
            {
                Thread.Sleep(_delay);
                return GetCollection(++attempt);
            }
            else
            {
                // Null rather than an empty list means every attempt failed. An empty list means
                // the table had no rows.
                return isSuccessful ? collection : null;
            }
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RackLog.Models;
using SQLite;

namespace RackLog.Services.Database
{
    /// <summary>
    /// Data access for users, steel details and quality checks, all sharing one static SQLite
    /// connection that is opened the first time any instance touches Database.
    /// </summary>
    public class RacklogDatabase
    {
        /// <summary>
        /// Initialize the RackLog database.
        /// </summary>
        static SQLiteAsyncConnection Database => lazyInitializer.Value;
        /// <summary>
        /// This is only set after all three table checks finish, so instances constructed before
        /// then will each run the checks again.
        /// </summary>
        static bool initialized = false;
        /// <summary>
        /// The Lazy wrapper defers opening the file until first use, and its default thread-safe
        /// mode lets concurrent first callers share a single connection.
        /// </summary>
        static readonly System.Lazy<SQLiteAsyncConnection> lazyInitializer = new System.Lazy<SQLiteAsyncConnection>(() =>
        {
            // Create lets the file be made on first launch, and the final true stores DateTime
            // values as ticks.
            return new SQLiteAsyncConnection(Config.DatabasePath, Config.Flags, true);
        });

        /// <summary>
        /// Initialize the RacklogDatabase constructor.
        /// </summary>
        public RacklogDatabase()
        {
            // Waits for the tables, so the first query finds them; an error during creation is
            // thrown to the caller.
            InitializeAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Initialize the RackLog database and create tables.
        /// </summary>
        async Task InitializeAsync()
        {
            // TableMappings only lists types this connection has already mapped, so on a fresh
            // process all three creates run. CreateTablesAsync keeps existing rows and only adds
            // missing tables or columns.
            if (!initialized)
            {
                // The match is by simple type name, so two mapped classes with the same name in
                // different namespaces would be treated as one.
                if (!Database.TableMappings.Any(m => m.MappedType.Name == typeof(User).Name))
                {
                    await Database.CreateTablesAsync(CreateFlags.None, typeof(User)).ConfigureAwait(false);
                }
                if (!Database.TableMappings.Any(m => m.MappedType.Name == typeof(SteelDetail).Name))
                {
                    await Database.CreateTablesAsync(CreateFlags.None, typeof(SteelDetail)).ConfigureAwait(false);
                }
                if (!Database.TableMappings.Any(m => m.MappedType.Name == typeof(QualityCheck).Name))
                {
                    await Database.CreateTablesAsync(CreateFlags.None, typeof(QualityCheck)).ConfigureAwait(false);
                }
                // Tables are created one after another, each awaited before the next starts.
                initialized = true;
            }
        }

        /// <summary>
        /// Get the locally stored User details.
        /// </summary>
        /// <returns>Return the User list.</returns>
        public async Task<List<User>> GetUsersAsync() => await Database.Table<User>().ToListAsync();

        /// <summary>
        /// Get the locally stored User details according to the specific id.
        /// </summary>
        /// <param name="id">The id of user</param>
        /// <returns>The user related to that id</returns>
        public async Task<User> GetUserAsync(int id) => (await Database.Table<User>().ToListAsync())?
                                                                    .FirstOrDefault(x => x.Id == id);

        /// <summary>
        /// Save the user details.
        /// </summary>
        /// <param name="item">The user detail</param>
        /// <returns>Determines whether saved/not</returns>
        public Task<int> SaveUserAsync(User item)
        {
            //update the existing user details
            if (item.Id != 0)
                return Database.UpdateAsync(item);

            //create a new user
            return Database.InsertAsync(item);
        }

        /// <summary>
        /// Delete the specific user.
        /// </summary>
        /// <param name="item">Represents the user</param>
        /// <returns>Determines whether deleted/not</returns>
        public Task<int> DeleteUserAsync(User item) => Database.DeleteAsync(item);

        /// <summary>
        /// Get the locally stored steel details.
        /// </summary>
        /// <returns>Returns the steel details.</returns>
        public async Task<List<SteelDetail>> GetSteelsAsync() => await Database.Table<SteelDetail>().ToListAsync();

        /// <summary>
        /// Get the locally stored steel details according to the specific id.
        /// </summary>
        /// <param name="id">The id of steel detail</param>
        /// <returns>The steel detail related to that id</returns>
        public async Task<SteelDetail> GetSteelAsync(int id) => (await Database.Table<SteelDetail>().ToListAsync())?
                                                                          .FirstOrDefault(x => x.Id == id);

        /// <summary>
        /// Save the steel details.
        /// </summary>
        /// <param name="item">The steel detail</param>
        /// <returns>Determines whether saved/not</returns>
        public Task<int> SaveSteelAsync(SteelDetail item)
        {
            //update the existing steel details
            if (item.Id != 0)
                return Database.UpdateAsync(item);

            //create a new steel
            return Database.InsertAsync(item);
        }

        /// <summary>
        /// Delete the specific steel.
        /// </summary>
        /// <param name="item">Represents the steel</param>
        /// <returns>Determines whether deleted/not</returns>
        public Task<int> DeleteSteelAsync(SteelDetail item) => Database.DeleteAsync(item);

        /// <summary>
        /// Get the locally stored quality check details.
        /// </summary>
        /// <returns>Return the quality check list.</returns>
        public async Task<List<QualityCheck>> GetQualityChecksAsync() => await Database.Table<QualityCheck>().ToListAsync();

        /// <summary>
        /// Get the locally stored quality check details according to the specific id.
        /// </summary>
        /// <param name="id">The id of quality check</param>
        /// <returns>The quality check related to that id</returns>
        public async Task<QualityCheck> GetQualityCheckAsync(int id) => (await Database.Table<QualityCheck>().ToListAsync())?
                                                                                  .FirstOrDefault(x => x.Id == id);

        /// <summary>
        /// Save the quality check.
        /// </summary>
        /// <param name="item">The quality check detail</param>
        /// <returns>Determines whether saved/not</returns>
        public Task<int> SaveQualityCheckAsync(QualityCheck item)
        {
            //update the existing quality check details
            if (item.Id != 0)
                return Database.UpdateAsync(item);

            //create a new quality check
            return Database.InsertAsync(item);
        }

        /// <summary>
        /// Delete the specific quality check.
        /// </summary>
        /// <param name="item">Represents the quality check</param>
        /// <returns>Determines whether deleted/not</returns>
        public Task<int> DeleteQualityCheckAsync(QualityCheck item) => Database.DeleteAsync(item);
    }
}

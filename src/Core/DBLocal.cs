/*
 * Wraps an asynchronous SQLite connection that holds the stored UserCredential rows. The
 * constructor blocks until the table exists, so every later call finds it. The other methods
 * return the library's tasks without awaiting them, and the caller awaits them.
 */
using com.albedex.fendaria.Entities;
using SQLite;

namespace com.albedex.fendaria.Core
{
    /// <summary>The app's SQLite file: the DAY_LUNCH credential that keeps the user logged in.</summary>
    public class DBLocal
    {
        readonly SQLiteAsyncConnection database;

        public DBLocal(string dbPath)
        {
            database = new SQLiteAsyncConnection(dbPath);
            database.CreateTableAsync<UserCredential>().Wait();
        }

        public Task<List<UserCredential>> getUserConfig()
        {
            return database.Table<UserCredential>().ToListAsync();
        }

        public Task<int> insertUserConfigItem(UserCredential item)
        {
            return database.InsertAsync(item);
        }

        public Task<int> updateUserConfigItem(UserCredential item)
        {
            // Finds the row to change by its UserId primary key.
            return database.UpdateAsync(item);
        }

        public Task<int> DeleteAllItems<T>()
        {
            return database.DeleteAllAsync<T>();
        }
    }
}

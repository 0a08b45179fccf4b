/*
 * Base for the app's SQLite stores: each subclass supplies a file name under the local application
 * data folder and its own validity check. The connection opens lazily on the first use of
 * Database, with tracing turned on.
 */
using System.IO;
using SQLite;
using System;
using System.Threading.Tasks;

namespace Obvodor.Database
{
    public abstract class SQLiteDatabase
    {
        SQLiteAsyncConnection database;

        public abstract string Name { get; }
        public abstract Task<bool> IsValid();
        protected SQLiteAsyncConnection Database {
            get {
                if (database == null)
                {
                    database = new SQLite.SQLiteAsyncConnection(Path);
                    database.GetConnection().Trace = true;
                }
                    
                return database;
            }
        }

        public async Task CloseAsync ()
        {
            if (database != null) {
                await database.CloseAsync();
                // Clearing the field lets the next Database access open a fresh connection.
                database = null;
            }
        }

        protected string Path {
            get {
                return System.IO.Path.Combine(System.Environment.GetFolderPath
                    (System.Environment.SpecialFolder.LocalApplicationData), Name);
            }
        }
    }
}

/*
 * Supplies the shared code with a SQLite.Net connection that carries its own lock, pointing at a
 * fixed database file in the app's personal folder. Each call builds a new connection object on
 * that same file.
 */
using System;
using System.IO;
using Cytazo.Apps.Interfaces;
using SQLite.Net;
using SQLite.Net.Platform.XamarinAndroid;

[assembly: Xamarin.Forms.Dependency(typeof(Cytazo.Apps.Droid.Providers.DatabaseConnectionProvider_Android))]
namespace Cytazo.Apps.Droid.Providers
{
    public class DatabaseConnectionProvider_Android : IDatabaseConnectionProvider
    {
        public DatabaseConnectionProvider_Android()
        {
        }

        public SQLiteConnectionWithLock GetConnection()
        {
            var sqliteFilename = "ixvoveldatabase.db3";
            string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var path = Path.Combine(documentsPath, sqliteFilename);
            var platform = new SQLitePlatformAndroid();

            // The true argument has SQLite.Net store DateTime values as ticks, so every connection
            // to this file must use the same setting to read dates back correctly.
            var connectionString = new SQLiteConnectionString(path, true);
            var connection = new SQLiteConnectionWithLock(platform, connectionString);
            return connection;
        }
    }
}

// Stand-in for SQLite.Net-PCL's SQLiteConnectionString, SQLiteConnectionWithLock and ISQLitePlatform: hands on to sqlite-net-pcl.
namespace SQLite.Net.Interop
{
	public interface ISQLitePlatform
	{
	}
}

namespace SQLite.Net
{
	using SQLite.Net.Interop;

	public class SQLiteConnectionString
	{
		public SQLiteConnectionString(string databasePath, bool storeDateTimeAsTicks)
		{
			DatabasePath = databasePath;
			StoreDateTimeAsTicks = storeDateTimeAsTicks;
		}

		public string DatabasePath { get; }
		public bool StoreDateTimeAsTicks { get; }
	}

	public class SQLiteConnectionWithLock : global::SQLite.SQLiteConnectionWithLock
	{
		/// <summary>
		/// The platform argument is ignored here; in SQLite.Net-PCL it supplies the native SQLite
		/// interop.
		/// </summary>
		public SQLiteConnectionWithLock(ISQLitePlatform platform, SQLiteConnectionString connectionString)
			: base(new global::SQLite.SQLiteConnectionString(connectionString.DatabasePath, connectionString.StoreDateTimeAsTicks))
		{
		}
	}
}

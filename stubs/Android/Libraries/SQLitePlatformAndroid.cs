// Stands in for SQLite.Net.Platform.XamarinAndroid: the platform handed to SQLite.Net's connections (sqlite-net-pcl needs none).
namespace SQLite.Net.Platform.XamarinAndroid
{
	public class SQLitePlatformAndroid : SQLite.Net.Interop.ISQLitePlatform
	{
	}
}

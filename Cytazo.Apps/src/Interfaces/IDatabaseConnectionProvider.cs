/*
 * Supplies the locked SQLite connection that StorageHelper wraps in LocalStorage.
 */
namespace Cytazo.Apps.Interfaces
{
	public interface IDatabaseConnectionProvider
	{
		SQLite.Net.SQLiteConnectionWithLock GetConnection();
	}
}

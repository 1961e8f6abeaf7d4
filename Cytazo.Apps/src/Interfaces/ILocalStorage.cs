using System.Collections.Generic;

namespace Cytazo.Apps.Interfaces
{
	/// <summary>
	/// The app's local database. GetItem of a CytazoUser comes back with its conferences and
	/// everything below them; GetItems returns the rows alone.
	/// </summary>
	public interface ILocalStorage
	{
		IEnumerable<T> GetItems<T>() where T : class, new();

		/// <summary>
		/// Null when no row has this primary key.
		/// </summary>
		T GetItem<T>(object key) where T : class, new();

		void Upsert<T>(T item) where T : class, new();

		void UpsertWithChildren<T>(T item) where T : class, new();

		void Delete<T>(object key) where T : class, new();

		void ClearDb();
	}
}

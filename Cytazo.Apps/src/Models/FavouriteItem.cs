using SQLite;

namespace Cytazo.Apps.Models
{
	/// <summary>
	/// A favourite change not yet sent to the server.
	/// </summary>
	public class FavouriteItem
	{
		[PrimaryKey]
		public int ActivityId { get; set; }

		public bool Favourite { get; set; }
	}
}

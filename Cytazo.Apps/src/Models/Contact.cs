/*
 * A locally stored row with an autoincremented id and a conference id.
 */
using SQLite;

namespace Cytazo.Apps.Models
{
	public class Contact
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }

		public int ConferenceId { get; set; }
	}
}

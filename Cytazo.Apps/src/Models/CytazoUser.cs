/*
 * Stored as one SQLite row; the password fields and the conference list stay out of the table.
 */
using System.Collections.Generic;
using SQLite;

namespace Cytazo.Apps.Models
{
	/// <summary>
	/// The signed-in attendee; its conferences are stored as child rows.
	/// </summary>
	public class CytazoUser
	{
		/// <summary>
		/// Zero until Insert assigns it; SaveWithChildren then copies it to each conference's
		/// UserDbId.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public int UserDbId { get; set; }

		public string UserId { get; set; }

		public string Token { get; set; }

		public string Email { get; set; }

		public string Name { get; set; }

		public string Title { get; set; }

		public string Company { get; set; }

		public string AvatarUrl { get; set; }

		/// <summary>
		/// Ignore keeps it out of the table, so it is never stored locally.
		/// </summary>
		[Ignore]
		public string Password { get; set; }

		[Ignore]
		public string ConfirmPassword { get; set; }

		[Ignore]
		public List<Conference> Conferences { get; set; }
	}
}

/*
 * A comment on an activity, with its author and creation time.
 */
using System;

namespace Cytazo.Apps.Models
{
	public class ActivityComment
	{
		public string Id { get; set; }

		public int ActivityId { get; set; }

		public string Comment { get; set; }

		public DateTime Created { get; set; }

		public User User { get; set; }
	}
}

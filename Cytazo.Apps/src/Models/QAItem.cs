/*
 * A FAQ entry with its rating and the user's own RatingState. CreatedHumanDate is recomputed from
 * Created each time it is read.
 */
using System;
using Humanizer;

namespace Cytazo.Apps.Models
{
	/// <summary>
	/// A question of the event's FAQ.
	/// </summary>
	public class QAItem
	{
		public int Id { get; set; }

		public string Question { get; set; }

		public string Answer { get; set; }

		public DateTime Created { get; set; }

		public int Rating { get; set; }

		public QARating RatingState { get; set; }

		public bool MyQuestion { get; set; }

		/// <summary>
		/// Humanize describes Created relative to the current time, e.g. "2 hours ago".
		/// </summary>
		public string CreatedHumanDate {
			get { return Created.Humanize (); }
		}
	}
}

/*
 * A session of a conference as stored locally: one SQLite row per activity, keyed by ActivityId
 * and indexed by EventId, which LocalStorage uses to find a conference's activities. Questions
 * live in their own table, while speaker ids travel through the SpeakerIdsKeyJson column; the
 * remaining properties format StartTime and EndTime for display.
 */
using System;
using System.Collections.Generic;
using Humanizer;
using Newtonsoft.Json;
using SQLite;

namespace Cytazo.Apps.Models
{
	public class ConferenceActivity
	{
		[PrimaryKey]
		public int ActivityId { get; set; }

		[Indexed]
		public int EventId { get; set; }

		public string Title { get; set; }

		public string Description { get; set; }

		public string Place { get; set; }

		public DateTimeOffset StartTime { get; set; }

		public DateTimeOffset EndTime { get; set; }

		public bool IsFavourite { get; set; }

		public bool HasRating { get; set; }

		public string BySpeakers { get; set; }

		/// <summary>
		/// Not a column: LocalStorage saves the questions as SpeakerQuestion rows tied by
		/// ActivityId.
		/// </summary>
		[Ignore]
		public List<SpeakerQuestion> Questions { get; set; }

		[Ignore]
		public List<SpeakerIdKey> SpeakerIdsKey { get; set; }

		/// <summary>
		/// JsonIgnore keeps this column copy out of API JSON; the list itself is still serialized.
		/// </summary>
		[JsonIgnore]
		public string SpeakerIdsKeyJson {
			get { return JsonConvert.SerializeObject (SpeakerIdsKey); }
			// A null column is read as the JSON literal null, so SpeakerIdsKey becomes null
			// instead of DeserializeObject throwing on a null string.
			set { SpeakerIdsKey = JsonConvert.DeserializeObject<List<SpeakerIdKey>> (value ?? "null"); }
		}

		/// <summary>
		/// Local times, e.g. "09:00 - 10:30".
		/// </summary>
		public string StartEndTime {
			get { return StartTime.LocalDateTime.ToString ("HH:mm") + " - " + EndTime.LocalDateTime.ToString ("HH:mm"); }
		}

		/// <summary>
		/// Relative start, e.g. "in 2 hours".
		/// </summary>
		public string HumanDate {
			get { return StartTime.Humanize (); }
		}

		/// <summary>
		/// Day and times, e.g. "Monday 14 Dec 09:00 - 10:30".
		/// </summary>
		public string When {
			get { return StartTime.LocalDateTime.ToString ("dddd d MMM ") + StartEndTime; }
		}
	}
}

/*
 * The event as the server sends it, plus its mapping to the stored Conference. ToLocal copies the
 * event's fields, formats its date range into When, and builds one ConferenceActivity per
 * activity, wrapping speaker ids as SpeakerIdKey and tagging questions with their ActivityId.
 * App.SyncEvent calls it and then copies IsFavourite, HasRating and Answered over from the
 * previous version, because ToLocal leaves IsFavourite and HasRating false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Cytazo.Apps.Models.Service
{
	/// <summary>
	/// The event as the server sends it (GET api/events/{id}); Etag is taken from the response header.
	/// </summary>
	public class Event
	{
		public int EventId { get; set; }

		public string Title { get; set; }

		public string Description { get; set; }

		public DateTimeOffset StartDate { get; set; }

		public DateTimeOffset EndDate { get; set; }

		public string Hashtag { get; set; }

		public ConferenceStyle Style { get; set; }

		public List<EventActivity> Activities { get; set; }

		public List<Speaker> Speakers { get; set; }

		public List<Place> Places { get; set; }

		[JsonIgnore]
		public string Etag { get; set; }

		/// <summary>
		/// In When, the start shows day and month and the end adds the year, both in local time.
		/// Null Activities, SpeakerIds or Questions make Select throw. The question objects are
		/// reused rather than copied, and their ActivityId is set in place.
		/// </summary>
		public static Conference ToLocal(Event e)
		{
			return new Conference {
				EventId = e.EventId,
				Title = e.Title,
				Description = e.Description,
				When = e.StartDate.LocalDateTime.ToString ("d MMM") + " - " + e.EndDate.LocalDateTime.ToString ("d MMM yyyy"),
				Hashtag = e.Hashtag,
				Etag = e.Etag,
				Style = e.Style,
				Speakers = e.Speakers,
				Places = e.Places,
				Activities = e.Activities.Select (a => new ConferenceActivity {
					ActivityId = a.ActivityId,
					EventId = e.EventId,
					Title = a.Title,
					Description = a.Description,
					Place = a.Place,
					StartTime = a.StartTime,
					EndTime = a.EndTime,
					SpeakerIdsKey = a.SpeakerIds.Select (id => new SpeakerIdKey { SpeakerId = id }).ToList (),
					Questions = a.Questions.Select (q => { q.ActivityId = a.ActivityId; return q; }).ToList ()
				}).ToList ()
			};
		}
	}

	/// <summary>
	/// An activity in the server's event; ToLocal turns it into a ConferenceActivity.
	/// </summary>
	public class EventActivity
	{
		public int ActivityId { get; set; }

		public string Title { get; set; }

		public string Description { get; set; }

		public string Place { get; set; }

		public DateTimeOffset StartTime { get; set; }

		public DateTimeOffset EndTime { get; set; }

		public List<int> SpeakerIds { get; set; }

		public List<SpeakerQuestion> Questions { get; set; }
	}
}

/*
 * Conference is both the JSON shape of an event and its sqlite-net row. Activities are stored in
 * their own table, linked by EventId. Style, Speakers and Places are stored through the string
 * properties below.
 */
using System.Collections.Generic;
using Cytazo.Apps.Service.Contracts;
using Newtonsoft.Json;
using SQLite;

namespace Cytazo.Apps.Models
{
	/// <summary>
	/// An event as the app keeps it: a row per conference, its activities in their own table,
	/// and style, speakers and places as JSON columns.
	/// </summary>
	public class Conference
	{
		/// <summary>
		/// LocalStorage's update-or-insert replaces an existing event's row in place.
		/// </summary>
		[PrimaryKey]
		public int EventId { get; set; }

		/// <summary>
		/// Set from the owning user when saved with children; GetItem selects a user's conferences
		/// by it.
		/// </summary>
		[Indexed]
		public int UserDbId { get; set; }

		public string Title { get; set; }

		public string Description { get; set; }

		public string When { get; set; }

		public string Hashtag { get; set; }

		public string Etag { get; set; }

		[Ignore]
		public StatusCode StatusCode { get; set; }

		[Ignore]
		public ConferenceStyle Style { get; set; }

		[Ignore]
		public List<ConferenceActivity> Activities { get; set; }

		[Ignore]
		public List<Speaker> Speakers { get; set; }

		[Ignore]
		public List<Place> Places { get; set; }

		/// <summary>
		/// Kept out of JSON, but not marked Ignore, so sqlite-net stores it as a column.
		/// </summary>
		[JsonIgnore]
		public string StyleJson {
			get { return JsonConvert.SerializeObject (Style); }
			// A null column deserializes the text "null", so Style is left null instead of
			// throwing.
			set { Style = JsonConvert.DeserializeObject<ConferenceStyle> (value ?? "null"); }
		}

		[JsonIgnore]
		public string SpeakersJson {
			get { return JsonConvert.SerializeObject (Speakers); }
			set { Speakers = JsonConvert.DeserializeObject<List<Speaker>> (value ?? "null"); }
		}

		[JsonIgnore]
		public string PlacesJson {
			get { return JsonConvert.SerializeObject (Places); }
			set { Places = JsonConvert.DeserializeObject<List<Place>> (value ?? "null"); }
		}
	}
}

using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace Cytazo.Apps.Models
{
	/// <summary>
	/// A speaker's question to the audience; a row per question, its alternatives as a JSON column.
	/// </summary>
	public class SpeakerQuestion
	{
		[PrimaryKey]
		public int ActivityQuestionForAudienceId { get; set; }

		[Indexed]
		public int ActivityId { get; set; }

		public string Question { get; set; }

		public QuestionType Type { get; set; }

		public DateTime? AvailableFrom { get; set; }

		public bool Answered { get; set; }

		[Ignore]
		public List<SpeakerQuestionAlternative> Alternatives { get; set; }

		[JsonIgnore]
		public string AlternativesJson {
			get { return JsonConvert.SerializeObject (Alternatives); }
			set { Alternatives = JsonConvert.DeserializeObject<List<SpeakerQuestionAlternative>> (value ?? "null"); }
		}
	}
}

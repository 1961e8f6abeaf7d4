/*
 * A speaker as sent with the event; activities refer to it by SpeakerId through SpeakerIdKey.
 */
namespace Cytazo.Apps.Models
{
	public class Speaker
	{
		public int SpeakerId { get; set; }

		public string FullName { get; set; }

		public string Byline { get; set; }

		public string Bio { get; set; }

		public string Avatar { get; set; }

		public string Twitter { get; set; }
	}
}

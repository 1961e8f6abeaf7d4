namespace Cytazo.Apps.Models
{
	/// <summary>
	/// One speaker of an activity, by the speaker's id.
	/// </summary>
	public class SpeakerIdKey
	{
		public int SpeakerId { get; set; }
	}
}

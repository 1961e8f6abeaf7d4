namespace Cytazo.Apps.Models
{
	/// <summary>
	/// SignalR message: a speaker's question was opened to the audience.
	/// </summary>
	public class EventQuestionMessage
	{
		public int EventId { get; set; }

		public int QuestionId { get; set; }
	}
}
